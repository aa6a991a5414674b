/*
 * Decodes a heartbeat payload into a Heartbeat holding the timestamp read at offset.
 */
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..7 - Timestamp Timestamp
    /// </summary>
    internal class HeartbeatDecoder : IDataDecoder
    {
        public HeartbeatDecoder()
        {
        }

        public int Type()
        {
            return SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition.HeartbeatDef.TYPEID;
        }

        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var hb = new Heartbeat();
            var timestamp = Qitch.Timestamp(src, offset);
            // A null timestamp from Qitch is stored as 0 rather than left unset.
            hb.Timestamp = timestamp == null ? 0 : (long)timestamp;
            return hb;
        }
    }
}
