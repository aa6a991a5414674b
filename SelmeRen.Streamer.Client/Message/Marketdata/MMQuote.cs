/*
 * Holds one market-maker quote for a symbol: bid and ask price, size and change, an indicator
 * character, the market maker id and a size-unit count. Fields are set only inside the assembly,
 * and ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class MMQuote : MarketdataMessage
    {
        public MMQuote() : base()
        {
        }

        public long? Timestamp { get; internal set; }
        public double? AskChange { get; internal set; }
        public double? AskPrice { get; internal set; }
        public double? AskSize { get; internal set; }
        public double? BidChange { get; internal set; }
        public double? BidPrice { get; internal set; }
        public double? BidSize { get; internal set; }
        public char? Indicator { get; internal set; }
        public string MarketMakerId { get; internal set; }
        /// <summary>
        /// Nullable like the other fields, so a quote may arrive without a size unit; callers
        /// should not assume one is present.
        /// </summary>
        public int? SharesPerSizeUnit { get; internal set; }
        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
