/*
 * Control message tied to a request by RequestId and stamped with a Timestamp. Here RequestId is a
 * long, unlike the int on request messages.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class MissedDataSent : CtrlMessage
    {
        public MissedDataSent()
        {
        }

        public long Timestamp { get; set; }
        public long RequestId { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
