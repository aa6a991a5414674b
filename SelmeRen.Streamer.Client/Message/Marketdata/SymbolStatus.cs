/*
 * Holds a status update for a symbol: halt status and indicator as signed bytes, RegSHO status, a
 * calculated closing price, effective and opening times, and a free-text note. Fields are set only
 * inside the assembly, and ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class SymbolStatus : MarketdataMessage
    {
        public SymbolStatus() : base()
        {
        }

        public sbyte? HaltStatus { get; internal set; }

        public sbyte? HaltIndicator { get; internal set; }

        public char? RegSHOStatus { get; internal set; }

        public double? ClosingCalculatedPrice { get; internal set; }

        public long? EffectiveTime { get; internal set; }

        public long? OpeningTime { get; internal set; }

        public string Note { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
