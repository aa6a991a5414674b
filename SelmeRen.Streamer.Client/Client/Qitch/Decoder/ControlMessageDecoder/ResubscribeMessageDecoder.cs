/*
 * Decodes a resubscribe payload, which holds only a timestamp, into a ResubscribeMessage.
 */
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..7 - Timestamp Timestamp
    /// </summary>
    internal class ResubscribeMessageDecoder : IDataDecoder
    {
        public ResubscribeMessageDecoder()
        {
        }

        public int Type()
        {
            return ControlMessageDefinition.ResubscribeMessageDef.TYPEID;
        }

        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var ctr = new ResubscribeMessage();
            var timestamp = Qitch.Timestamp(src, offset);
            // A null timestamp from Qitch is stored as 0, as in the heartbeat and data-sent
            // decoders.
            ctr.Timestamp = timestamp == null ? 0 : (long)timestamp;
            return ctr;
        }
    }
}
