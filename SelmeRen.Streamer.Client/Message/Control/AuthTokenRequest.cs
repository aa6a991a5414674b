/*
 * Token request naming an AuthMethod, a free-form dictionary of parameters keyed by name, and a
 * Mimetype; its text form comes from FMT.Fmt.
 */
using System.Collections.Generic;

namespace SelmeRen.Streamer.Message.Control
{
    public class AuthTokenRequest : RequestMessage
    {
        public AuthTokenRequest()
        {
        }

        public string AuthMethod { get; set; }
        public Dictionary<string, object> AuthParams { get; set; }
        public string Mimetype { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
