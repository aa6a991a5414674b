/*
 * Derivative contract details with nullable fields settable only inside the assembly. Exiration,
 * Delivery and OpenInterest are longs, alongside the root symbol, contract size, a call/put
 * character and the minimum tick size.
 */
using System;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class DerivativeInfo : MarketdataMessage
    {
        public DerivativeInfo()
        {
        }

        public string RootSymbol { get; internal set; }
        public long? Exiration { get; internal set; }
        public long? Delivery { get; internal set; }
        public long? OpenInterest { get; internal set; }
        public int? ContractSize { get; internal set; }
        public Char? CallPutIndicator { get; internal set; }
        public double? MinTickSize { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
