/*
 * Response that carries an Operation string besides the base code, reason and request id; its text
 * form comes from FMT.Fmt.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class AlertSubUnsubResponse : ResponseMessage
    {
        public AlertSubUnsubResponse()
        {
        }

        public string Operation { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
