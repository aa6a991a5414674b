/*
 * Implied volatility and Greeks message whose fields are nullable and settable only inside the
 * assembly. ImpliedVolatilityChange alone goes through a backing field so that its getter can
 * round.
 */
using System;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class IVGreeks : MarketdataMessage
    {
        public IVGreeks()
        {
        }

        public long? LastCalculation { get; internal set; }
        public double? Delta { get; internal set; }
        public double? Gamma { get; internal set; }
        public double? Vega { get; internal set; }
        public double? Rho { get; internal set; }
        public double? Theta { get; internal set; }
        public double? ImpliedVolatility { get; internal set; }

        private double? _ImpliedVolatilityChange;

        public double? ImpliedVolatilityChange
        {
            // The getter turns a missing value into 0 and rounds to five decimals with banker's
            // rounding, so it never returns null: 0.1234567 reads as 0.12346, and an unset value
            // reads as 0.
            get { return Math.Round(_ImpliedVolatilityChange.GetValueOrDefault(), 5); }
            internal set { _ImpliedVolatilityChange = value; }
        }
        
        public double? BidImpliedVolatility { get; internal set; }
        public double? AskImpliedVolatility { get; internal set; }
        public double? Mark { get; internal set; }
        public double? IntrinsicValue { get; internal set; }
        public double? ExtrinsicValue { get; internal set; }
        public double? PreviousMark { get; internal set; }
        public double? MarkChange { get; internal set; }
        public double? MarkChangePercent { get; internal set; }
        
        
        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
