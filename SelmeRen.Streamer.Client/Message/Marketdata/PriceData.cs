/*
 * Holds a full price snapshot for a symbol: session open/high/low/last/close, change against the
 * previous close, accumulated volume and value, TWAP and VWAP figures, annual high/low markers,
 * and separate pre-market and post-market last, volume and change groups. Every field is nullable
 * and set only inside the assembly, so a message may carry any subset, and ToString goes through
 * FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class PriceData : MarketdataMessage
    {
        public PriceData() : base()
        {
        }

        public long? Timestamp { get; internal set; }

        public double? AccumulatedPrice { get; internal set; }

        public double? AccumulatedTradeValue { get; internal set; }

        public double? AccumulatedVolume { get; internal set; }

        public double? Change { get; internal set; }

        public double? Close { get; internal set; }

        public double? High { get; internal set; }

        public double? Last { get; internal set; }

        public double? LastTradeSize { get; internal set; }

        public long? LastTradeTime { get; internal set; }

        public double? Low { get; internal set; }

        public double? Open { get; internal set; }

        /// <summary>
        /// Percentage fields in this class are float while prices and volumes are double, so mixing
        /// them in arithmetic promotes the float.
        /// </summary>
        public float? PercentageChange { get; internal set; }

        public double? PreviousClose { get; internal set; }

        public Tick? Tick { get; internal set; }

        public long? TradeCount { get; internal set; }

        public double? Twap { get; internal set; }

        public double? Vwap { get; internal set; }

        public double? VwapVolume { get; internal set; }

        /// <summary>
        /// A bool? has three states, so null here means the marker was not sent, which is not the
        /// same as false.
        /// </summary>
        public bool? IsAnnualHigh { get; internal set; }

        public bool? IsAnnualLow { get; internal set; }

        /// <summary>
        /// The pre-market group repeats the last, volume, change and percentage fields of the
        /// regular session and is read independently of them.
        /// </summary>
        public long? PreMarketTradeTime { get; internal set; }

        public double? PreMarketLast { get; internal set; }

        public double? PreMarketVolume { get; internal set; }

        public double? PreMarketChange { get; internal set; }

        public float? PreMarketPercentChange { get; internal set; }

        /// <summary>
        /// The post-market group mirrors the pre-market one; its time field has a different name
        /// pattern, so match by name when copying between the groups.
        /// </summary>
        public long? PostMarketLastTradeTime { get; internal set; }

        public double? PostMarketLast { get; internal set; }

        public double? PostMarketVolume { get; internal set; }

        public double? PostMarketChange { get; internal set; }

        public float? PostMarketPercentChange { get; internal set; }

        public string LastTradeExcode { get; internal set; }

        public string CurrencyID { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
