/*
 * Control message closing the connection with a numeric Code and a text Reason; its text form
 * comes from FMT.Fmt.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class ConnectionClose : CtrlMessage
    {
        public ConnectionClose()
        {
        }

        public int Code { get; set; }
        public string Reason { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
