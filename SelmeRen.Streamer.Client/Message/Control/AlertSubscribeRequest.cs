/*
 * Alert request carrying an Operation and a Mimetype string besides the inherited RequestId; its
 * text form comes from FMT.Fmt.
 */
namespace SelmeRen.Streamer.Message.Control
{
    internal class AlertSubscribeRequest : RequestMessage
    {
        public AlertSubscribeRequest()
        {
        }

        public string Operation { get; set; }
        public string Mimetype { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
