/*
 * Decodes a missed-data-sent payload with the same steps as the initial-data-sent decoder, using
 * the MissedDataSentDef offsets.
 */
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..7 - Timestamp Timestamp
    /// 8..11 - Int RequestId
    /// </summary>
    internal class MissedDataSentDecoder : IDataDecoder
    {
        public MissedDataSentDecoder()
        {
        }

        public int Type()
        {
            return ControlMessageDefinition.MissedDataSentDef.TYPEID;
        }

        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var ctr = new MissedDataSent();
            var timestamp = Qitch.Timestamp(src, offset);
            ctr.Timestamp = timestamp == null ? 0 : (long)timestamp;
            int? requestId = Qitch.Int32(src, offset + ControlMessageDefinition.MissedDataSentDef.REQUEST_ID_OFFSET);
            // -1 stands for a request id that Qitch returned as null, and 0 for a null timestamp.
            // For offset 4, the id comes from bytes 12 to 15.
            ctr.RequestId = requestId == null ? -1 : (int)requestId;

            return ctr;
        }
    }
}
