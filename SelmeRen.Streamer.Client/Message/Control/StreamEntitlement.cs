/*
 * Pairs a symbol and a market data type with an entitlement value; it has no ToString override.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class StreamEntitlement
    {
        public StreamEntitlement()
        {
        }
        public string Symbol { get; set; }
        public MarketdataType Marketdatatype { get; set; }
        public StreamEntitlementType Entitlement { get; set; }
    }
}
