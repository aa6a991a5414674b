/*
 * Decodes a slow-connection notice into a SlowConnection holding four counters, read as
 * consecutive 4-byte integers.
 */
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..3 - Int Times exceed
    /// 4..7 - Int Max exceed
    /// 8..11 - Int Current delta
    /// 12..15 - Int Sending rate
    /// </summary>
    internal class SlowConnectionDecoder : IDataDecoder
    {
        public SlowConnectionDecoder()
        {
        }

        public int Type()
        {
            return ControlMessageDefinition.SlowConnectionDef.TYPEID;
        }

        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            // TimesExceeded is read at offset alone because TIMES_EXCEED_OFFSET is 0. With offset
            // 8, the max exceed, current delta and sending rate come from bytes 12, 16 and 20.
            return new SlowConnection
            {
                TimesExceeded = Qitch.Int32(src, offset),
                MaxExceed = Qitch.Int32(src, offset + ControlMessageDefinition.SlowConnectionDef.MAX_EXCEED_OFFSET),
                CurrentDelta = Qitch.Int32(src, offset + ControlMessageDefinition.SlowConnectionDef.CURRENT_DELTA_OFFSET),
                SendingRate = Qitch.Int32(src, offset + ControlMessageDefinition.SlowConnectionDef.SENDING_RATE_OFFSET)
            };
        }
    }
}
