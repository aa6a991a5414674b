/*
 * Builds a ConnectionClose message from a close payload. The code comes from the four bytes at
 * offset and the reason from offset plus REASON_OFFSET; for example, the reason starts at byte 24
 * when offset is 20.
 */
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// </summary>
    internal class ConnectionCloseDecoder : IDataDecoder
    {
        public ConnectionCloseDecoder()
        {
        }

        public int Type()
        {
            return SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition.ConnectionCloseDef.TYPEID;
        }

        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var controlMessage = new ConnectionClose
            {
                Code = Qitch.Int32(src, offset),
                Reason = Qitch.Reason(src, offset + ControlMessageDefinition.ConnectionCloseDef.REASON_OFFSET)
            };
            return controlMessage;
        }
    }
}
