/*
 * Internal control message holding one Timestamp; its text form comes from FMT.Fmt.
 */
namespace SelmeRen.Streamer.Message.Control
{
    internal class ResubscribeMessage : CtrlMessage
    {
        public ResubscribeMessage()
        {
        }

        public long Timestamp { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
