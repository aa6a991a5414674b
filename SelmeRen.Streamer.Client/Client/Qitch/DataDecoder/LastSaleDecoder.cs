/*
 * Decodes a last-sale record into a LastSale message and derives the price change and percentage
 * change against a previous close read from the record. The previous close is held in a local and
 * passed to Change and PercentChange; it is not stored on the message.
 */
using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class LastSaleDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new LastSale();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.LastSaleDef.SYMBOL_OFFSET);
            res.Last = Qitch.Dec8double(src, offset + MarketDataDefinition.LastSaleDef.LAST_OFFSET);
            var prevClose = Qitch.Dec8double(src, offset + MarketDataDefinition.LastSaleDef.PREVCLOSE_OFFSET);
            res.AccumulatedVolume = Qitch.Dec8double(src, offset + MarketDataDefinition.LastSaleDef.DECIMALACCUMULATEDVOLUME_OFFSET);
            res.Tick = Qitch.Tick(src, offset + MarketDataDefinition.LastSaleDef.TICK_OFFSET);
            res.Change = Change(res, prevClose);
            res.PercentageChange = PercentChange(res, prevClose);
            res.LastTradeExcode = Qitch.Excode(src, offset + MarketDataDefinition.LastSaleDef.LASTTRADE_EXCODE_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.LastSaleDef.TYPEID;
        }

        #endregion

        /// <summary>
        /// Last minus previousClose, or null when Last is missing; Last 105 with a previous close
        /// of 100 gives 5.
        /// </summary>
        private static double? Change(LastSale d, double previousClose)
        {
            if (d.Last == null) return null;
            return d.Last - previousClose;
        }

        /// <summary>
        /// Change as a percentage of previousClose, cast to float; null when Last is missing or
        /// previousClose is zero, so no division by zero occurs. Last 105 over 100 gives 5.
        /// </summary>
        private static float? PercentChange(LastSale d, double previousClose)
        {
            if (d.Last == null || previousClose == 0) return null;
            return (float?)(((d.Last - previousClose) / previousClose) * 100);
        }
    }
}
