/*
 * Exchange unsubscribe reply that adds nothing to the base code, reason and request id.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class ExchangeUnsubscribeResponse : ResponseMessage
    {
        public ExchangeUnsubscribeResponse()
        {
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
