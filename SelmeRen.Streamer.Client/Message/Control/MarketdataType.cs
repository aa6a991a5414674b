/*
 * Byte codes 1 to 3 for the three market data types.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public enum MarketdataType : byte
    {
        Quote_L1 = 1,
        PriceData = 2,
        ORDERBOOK = 3
    }
}
