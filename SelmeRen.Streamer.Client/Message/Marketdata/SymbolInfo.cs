/*
 * Holds reference data for a symbol: exchange code, instrument type, currency, halt status and
 * indicator, RegSHO status, two boolean markers and a board lot size. Fields are set only inside
 * the assembly, and ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class SymbolInfo : MarketdataMessage
    {
        public SymbolInfo() : base()
        {
        }

        public string Excode { get; internal set; }

        public InstrumentType? InstrumentType { get; internal set; }

        public string CurrencyId { get; internal set; }

        /// <summary>
        /// Halt fields are signed bytes, so their range is -128 to 127.
        /// </summary>
        public sbyte? HaltStatus { get; internal set; }

        public sbyte? HaltIndicator { get; internal set; }

        public char? RegSHOStatus { get; internal set; }

        public bool? Pqe { get; internal set; }

        public bool? CaveatEmptor { get; internal set; }

        public int? BoardLotsize { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
