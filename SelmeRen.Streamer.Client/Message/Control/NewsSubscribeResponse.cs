/*
 * News subscription reply with only the base response fields.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class NewsSubscribeResponse : ResponseMessage
    {
        public NewsSubscribeResponse()
        {
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
