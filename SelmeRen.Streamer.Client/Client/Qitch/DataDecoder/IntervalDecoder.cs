/*
 * Decodes an interval record into an Interval message and derives a volume-weighted average price
 * from two of its fields. Decode reads every field at an IntervalDef offset, then calls Vwap on
 * the partly filled message, so TradeValue and Volume must already be set when it runs.
 */
using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class IntervalDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new Interval();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.IntervalDef.SYMBOL_OFFSET);
            res.Open = Qitch.Dec8double(src, offset + MarketDataDefinition.IntervalDef.OPEN_OFFSET);
            res.Low = Qitch.Dec8double(src, offset + MarketDataDefinition.IntervalDef.LOW_OFFSET);
            res.High = Qitch.Dec8double(src, offset + MarketDataDefinition.IntervalDef.HIGH_OFFSET);
            res.Last = Qitch.Dec8double(src, offset + MarketDataDefinition.IntervalDef.LAST_OFFSET);
            res.Volume = Qitch.Dec8double(src, offset + MarketDataDefinition.IntervalDef.LONGDECIMALVOLUME_OFFSET);
            res.StartTime = Qitch.Int64(src, offset + MarketDataDefinition.IntervalDef.STARTTIME_OFFSET);
            res.OpenTime = Qitch.Int64(src, offset + MarketDataDefinition.IntervalDef.OPENTIME_OFFSET);
            res.LastTime = Qitch.Int64(src, offset + MarketDataDefinition.IntervalDef.LASTTIME_OFFSET);
            res.TradeValue = Qitch.Int64(src, offset + MarketDataDefinition.IntervalDef.TRADEVALUE_OFFSET);
            // Vwap reads res, so this line has to stay after the TradeValue and Volume reads;
            // moving it earlier would make it see unset values.
            res.Vwap = Vwap(res);
            res.PeriodMs = Qitch.Int32(src, offset + MarketDataDefinition.IntervalDef.PERIODMS_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.IntervalDef.TYPEID;
        }

        #endregion

        /// <summary>
        /// Returns TradeValue divided by Volume, or null when either is missing or Volume is zero;
        /// for example, TradeValue 1000 and Volume 40 give 25.
        /// </summary>
        private static double? Vwap(Interval i)
        {
            if (i.TradeValue == null) return null;
            if (i.Volume == null || i.Volume == 0) return null;
            return i.TradeValue / i.Volume;
        }
    }
}
