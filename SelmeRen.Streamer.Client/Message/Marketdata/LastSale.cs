/*
 * Holds one last-sale update for a symbol: last price, change, percentage change, accumulated
 * volume, tick and trade exchange code. The nullable fields are set only inside the assembly, and
 * ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class LastSale : MarketdataMessage
    {
        public LastSale() : base()
        {
        }

        public long? Timestamp { get; internal set; }
        public double? AccumulatedVolume { get; internal set; }
        public double? Change { get; internal set; }
        public double? Last { get; internal set; }
        /// <summary>
        /// PercentageChange is a float while the other numeric fields are double.
        /// </summary>
        public float? PercentageChange { get; internal set; }
        public Tick? Tick { get; internal set; }
        //Trade Data
        public string LastTradeExcode { get; internal set; }
        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
