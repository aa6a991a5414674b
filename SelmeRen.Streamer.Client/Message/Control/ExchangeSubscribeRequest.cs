using System;

namespace SelmeRen.Streamer.Message.Control
{
    public class ExchangeSubscribeRequest : RequestMessage
    {
        public ExchangeSubscribeRequest()
        {
        }

        public ActionType Action { get; set; }
        public string Exchange { get; set; }
        /**
         * mime-type supported by the connection. null or empty values imply all supported and enabled MIME types
         */
        public string Mimetype { get; set; }

        /** minimum server interval between MARKET messages in milliseconds */
        public int? Conflation { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
