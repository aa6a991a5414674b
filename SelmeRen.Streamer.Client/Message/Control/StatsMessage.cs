/*
 * Statistics request with no fields beyond the inherited RequestId.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class StatsMessage : RequestMessage
    {
        public StatsMessage()
        {
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
