/*
 * Holds one interval record for a symbol: price, time, volume and value fields, plus a period
 * length in milliseconds. Code in the same assembly fills it through internal setters, and
 * ToString passes the whole object to FMT.Fmt for its text.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class Interval : MarketdataMessage
    {
        public Interval() : base()
        {
        }

        /// <summary>
        /// Each property stays null until assembly-internal code assigns it, so a reader must treat
        /// null as no value received rather than zero.
        /// </summary>
        public long? Timestamp { get; internal set; }
        public double? High { get; internal set; }
        public double? Last { get; internal set; }
        public long? LastTime { get; internal set; }
        public double? Low { get; internal set; }
        public double? Open { get; internal set; }
        public long? OpenTime { get; internal set; }
        public long? StartTime { get; internal set; }
        public long? TradeValue { get; internal set; }
        public double? Volume { get; internal set; }
        public double? Vwap { get; internal set; }
        public int? PeriodMs { get; internal set; }
        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
