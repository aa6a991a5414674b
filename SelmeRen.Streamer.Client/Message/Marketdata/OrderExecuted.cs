/*
 * Holds one order-execution report for a symbol: size, display size, price, sequence and match
 * numbers, market maker and order ids, and an aggressor-side character. All fields are nullable
 * and set only inside the assembly, and ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class OrderExecuted : MarketdataMessage
    {
        public OrderExecuted() : base()
        {
        }

        public long? Timestamp { get; internal set; }
        public int? Size { get; internal set; }
        public int? SequenceNumber { get; internal set; }
        public long? MatchID { get; internal set; }
        public double? Price { get; internal set; }
        public int? DisplaySize { get; internal set; }
        public string MarketMakerID { get; internal set; }
        public string OrderID { get; internal set; }
        public char? AggressorSide { get; internal set; }
        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
