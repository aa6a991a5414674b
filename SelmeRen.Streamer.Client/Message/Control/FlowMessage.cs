/*
 * Message carrying a long Sequence; it derives directly from StreamMessage rather than from
 * CtrlMessage.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class FlowMessage : StreamMessage
    {
        public FlowMessage()
        {
        }

        public long Sequence { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
