/*
 * Decodes an implied-volatility and greeks record into an IVGreeks message. The locate code is
 * read at the record start, and the calculation time and every numeric value at IVGreeksDef
 * offsets, with all numeric values going through the same Dec8double reader. No value is computed
 * here: changes and percentages such as MarkChange and MarkChangePercent come straight from the
 * record rather than from Mark and PreviousMark.
 */
using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class IVGreeksDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            // A new message object is built on each call, so decoded results share no state.
            var res = new IVGreeks();

            res.LocateCode = Qitch.Locatecode(src, offset);
            // LastCalculation is a timestamp field, read with the same reader used for message
            // timestamps in the other decoders.
            res.LastCalculation = Qitch.Timestamp(src, offset + MarketDataDefinition.IVGreeksDef.LAST_CALCULATION_OFFSET);
            res.Delta = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.DELTA_OFFSET);
            res.Gamma = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.GAMMA_OFFSET);
            res.Vega = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.VEGA_OFFSET);
            res.Rho = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.RHO_OFFSET);
            res.Theta = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.THETA_OFFSET);
            res.ImpliedVolatility = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.IMPLIED_VOLATILITY_OFFSET);
            res.ImpliedVolatilityChange = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.IMPLIED_VOLATILITY_CHANGE_OFFSET);
            res.BidImpliedVolatility = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.BID_IMPLIED_VOLATILITY_OFFSET);
            res.AskImpliedVolatility = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.ASK_IMPLIED_VOLATILITY_OFFSET);
            res.Mark = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.MARK_OFFSET);
            res.IntrinsicValue = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.INTRINSIC_VALUE_OFFSET);
            res.ExtrinsicValue = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.EXTRINSIC_VALUE_OFFSET);
            res.PreviousMark = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.PREVIOUS_MARK_OFFSET);
            res.MarkChange = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.MARK_CHANGE_OFFSET);
            res.MarkChangePercent = Qitch.Dec8double(src, offset + MarketDataDefinition.IVGreeksDef.MARK_CHANGE_PERCENT_OFFSET);

            return res;
        }

        /// <summary>
        /// Reports the IVGreeksDef type id that this decoder pairs with.
        /// </summary>
        public int Type()
        {
            return MarketDataDefinition.IVGreeksDef.TYPEID;
        }

        #endregion
    }
}
