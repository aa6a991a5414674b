/*
 * Token response with only the base code, reason and request id fields.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class AuthTokenResponse : ResponseMessage
    {
        public AuthTokenResponse()
        {
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
