/*
 * Holds a limit-up/limit-down update for a symbol: lower and upper limits, an effective time, and
 * two nullable flags for the bid and ask sides. ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class LimitUpLimitDown : MarketdataMessage
    {
        public LimitUpLimitDown() : base()
        {
        }

        public long? EffectiveTime { get; internal set; }

        public double? LowerLimit { get; internal set; }

        public double? UpperLimit { get; internal set; }

        public bool? BidNotExecutable { get; internal set; }

        public bool? AskNotExecutable { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
