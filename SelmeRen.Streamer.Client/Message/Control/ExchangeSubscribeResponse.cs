/*
 * Exchange subscribe reply that adds nothing to the base code, reason and request id.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class ExchangeSubscribeResponse : ResponseMessage
    {
        public ExchangeSubscribeResponse()
        {
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
