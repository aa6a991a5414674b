/*
 * Base class for every market-data message type here, adding the Symbol and LocateCode that each
 * subclass inherits; both are set only inside the assembly.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class MarketdataMessage : StreamMessage
    {
        public MarketdataMessage() : base()
        {
        }

        public string Symbol { get; internal set; }
        public int? LocateCode { get; internal set; }
    }
}
