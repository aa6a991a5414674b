/*
 * Control message holding a single long Timestamp; its text form comes from FMT.Fmt.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class Heartbeat : CtrlMessage
    {
        public Heartbeat()
        {
        }

        public long Timestamp { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
