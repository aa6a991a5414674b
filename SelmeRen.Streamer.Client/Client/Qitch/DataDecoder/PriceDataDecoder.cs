/*
 * Decodes a price-data record into a PriceData message and fills in several derived figures.
 * Decode first reads the raw prices, volumes and times at PriceDataDef offsets, then calls the
 * private helpers with the partly filled message, so each helper depends on fields read earlier in
 * Decode. Change and PercentChange compare Last with PreviousClose, the pre-market percentage uses
 * Close or else PreviousClose as its base, and the post-market percentage uses Last. Two annual
 * high/low booleans come from a flags byte.
 */
using System;
using System.Linq;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer;
using SelmeRen.Streamer.Client.Qitch.MarketDataDefinition;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class PriceDataDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new PriceData();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.PriceDataDef.SYMBOL_OFFSET);
            res.Last = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.LAST_OFFSET);
            res.PreviousClose = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.PREVCLOSE_OFFSET);
            res.Open = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.OPEN_OFFSET);
            res.High = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.HIGH_OFFSET);
            res.Low = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.LOW_OFFSET);
            res.AccumulatedVolume = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.DECIMALACCUMULATEDVOLUME_OFFSET);
            res.LastTradeTime = Qitch.Timestamp(src, offset + MarketDataDefinition.PriceDataDef.LASTTRADETIME_OFFSET);
            res.Tick = Qitch.Tick(src, offset + MarketDataDefinition.PriceDataDef.TICK_OFFSET);
            res.LastTradeSize = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.DECIMALLASTTRADESIZE_OFFSET);
            res.Close = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.CLOSE_OFFSET);
            res.TradeCount =  Qitch.Int64(src, offset + MarketDataDefinition.PriceDataDef.TRADECOUNT_OFFSET);
            // AccumulatedPrice is not in the record and is set to null explicitly.
            res.AccumulatedPrice = null;
            res.AccumulatedTradeValue = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.ACCUMULATEDTRADEVALUE_OFFSET);
            // These two calls need Last and PreviousClose, both read above; moving them earlier
            // would leave them reading unset values.
            res.Change = Change(res);
            res.PercentageChange = PercentChange(res);
            // The flags byte is passed to the PriceDataDef.Flags helpers, which pick out the
            // annual-high and annual-low indications.
            var flags = Qitch.Sbyte(src, offset + MarketDataDefinition.PriceDataDef.FLAGS_OFFSET);
            res.IsAnnualHigh = PriceDataDef.Flags.IsAnnualHigh(flags);
            res.IsAnnualLow = PriceDataDef.Flags.IsAnnualLow(flags);
            res.Vwap = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.VWAP_OFFSET);
            res.Twap = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.TWAP_OFFSET);
            res.PreMarketTradeTime = Qitch.Timestamp(src, offset + MarketDataDefinition.PriceDataDef.PREMARKETTRADETIME_OFFSET);
            res.PreMarketLast = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.PREMARKETLASTPRICE_OFFSET);
            res.PreMarketVolume = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.DECIMALPREMARKETVOLUME_OFFSET);
            res.PreMarketChange = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.PREMARKETCHANGE_OFFSET);
            // Must follow the reads of PreMarketLast, Close and PreviousClose; PreMarketChange
            // itself is taken from the record, not derived.
            res.PreMarketPercentChange = PreMarketPercentChange(res);
            res.PostMarketLastTradeTime = Qitch.Timestamp(src, offset + MarketDataDefinition.PriceDataDef.POSTMARKETTRADETIME_OFFSET);
            res.PostMarketLast = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.POSTMARKETLASTPRICE_OFFSET);
            res.PostMarketVolume = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.DECIMALPOSTMARKETVOLUME_OFFSET);
            res.PostMarketChange = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.POSTMARKETCHANGE_OFFSET);
            // Depends on Last and PostMarketLast already being set.
            res.PostMarketPercentChange = PostMarketPercentChange(res);
            res.LastTradeExcode = Qitch.Excode(src, offset + MarketDataDefinition.PriceDataDef.LASTTRADE_EXCODE_OFFSET);
            res.CurrencyID = Qitch.Currencyid(src, offset + MarketDataDefinition.PriceDataDef.CURRENCYID_OFFSET);
            res.VwapVolume = Qitch.Dec8double(src, offset + MarketDataDefinition.PriceDataDef.VWAPVOLUME_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.PriceDataDef.TYPEID;
        }

        #endregion

        /// <summary>
        /// Last minus PreviousClose; null if either is missing. Last 52 and PreviousClose 50 give
        /// 2.
        /// </summary>
        private static double? Change(PriceData d)
        {
            if (d.Last == null || d.PreviousClose == null) return null;
            return d.Last - d.PreviousClose;
        }

        /// <summary>
        /// Percentage change from PreviousClose, cast to float; null when either price is missing
        /// or PreviousClose is zero. Last 52 over 50 gives 4.
        /// </summary>
        private static float? PercentChange(PriceData d)
        {
            if (d.Last != null && d.PreviousClose != null && d.PreviousClose != 0)
                return (float?)(((d.Last - d.PreviousClose) / d.PreviousClose) * 100);
            return null;
        }
        /// <summary>
        /// Measures PreMarketLast against Close when Close is present and nonzero, else against
        /// PreviousClose, else returns null. PreMarketLast 102 with Close 100 gives 2; with Close 0
        /// and PreviousClose 51 it gives 100.
        /// </summary>
        private static float? PreMarketPercentChange(PriceData d)
        {
            if (d.PreMarketLast != null && d.Close != null && d.Close != 0)
                return (float?)(((d.PreMarketLast - d.Close) / d.Close) * 100);
            else if (d.PreMarketLast != null && d.PreviousClose != null && d.PreviousClose != 0)
                return (float?)(((d.PreMarketLast - d.PreviousClose) / d.PreviousClose) * 100);
            return null;
        }

        /// <summary>
        /// Percentage move from Last to PostMarketLast; null when either is missing or Last is
        /// zero. Last 200 and PostMarketLast 198 give -1.
        /// </summary>
        private static float? PostMarketPercentChange(PriceData d)
        {
            if (d.Last != null && d.PostMarketLast != null && d.Last != 0)
                return (float?)(((d.PostMarketLast - d.Last) / d.Last) * 100);
            return null;
        }
    }
}
