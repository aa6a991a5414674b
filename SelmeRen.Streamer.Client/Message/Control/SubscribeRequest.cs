using System;

namespace SelmeRen.Streamer.Message.Control
{
    /// <summary>
    /// Symbols and Types are separate arrays. Conflation and IntervalPeriod are nullable, so
    /// leaving them out differs from sending 0, and SkipHeavyInitialLoad defaults to false.
    /// </summary>
    public class SubscribeRequest : RequestMessage
    {
        public SubscribeRequest()
        {
        }
        public ActionType Action { get; set; }
        public string[] Symbols { get; set; }
        public MarketdataType[] Types { get; set; }
        /**
         mime-type supported by the connection. null or empty values imply all supported and enabled MIME types 
        */
        public string Mimetype { get; set; }

        /** minimum server interval between MARKET messages in milliseconds */
        public int? Conflation { get; set; }

        public bool SkipHeavyInitialLoad { get; set; }

        /** interval between MARKET messages containing historical data */
        public int? IntervalPeriod { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
