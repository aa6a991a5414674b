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
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.Last = Qitch.Dec8double(src, offset + 12);
            res.PreviousClose = Qitch.Dec8double(src, offset + 20);
            res.Open = Qitch.Dec8double(src, offset + 28);
            res.High = Qitch.Dec8double(src, offset + 36);
            res.Low = Qitch.Dec8double(src, offset + 44);
            res.AccumulatedVolume = Qitch.Dec8double(src, offset + 183);
            res.LastTradeTime = Qitch.Timestamp(src, offset + 60);
            res.Tick = Qitch.Tick(src, offset + 68);
            res.LastTradeSize = Qitch.Dec8double(src, offset + 207);
            res.Close = Qitch.Dec8double(src, offset + 73);
            res.TradeCount =  Qitch.Int64(src, offset + 81);
            res.AccumulatedPrice = null;
            res.AccumulatedTradeValue = Qitch.Dec8double(src, offset + 89);
            res.Change = Change(res);
            res.PercentageChange = PercentChange(res);
            var flags = Qitch.Sbyte(src, offset + 97);
            res.IsAnnualHigh = PriceDataDef.Flags.IsAnnualHigh(flags);
            res.IsAnnualLow = PriceDataDef.Flags.IsAnnualLow(flags);
            res.Vwap = Qitch.Dec8double(src, offset + 98);
            res.Twap = Qitch.Dec8double(src, offset + 106);
            res.PreMarketTradeTime = Qitch.Timestamp(src, offset + 114);
            res.PreMarketLast = Qitch.Dec8double(src, offset + 122);
            res.PreMarketVolume = Qitch.Dec8double(src, offset + 191);
            res.PreMarketChange = Qitch.Dec8double(src, offset + 138);
            res.PreMarketPercentChange = PreMarketPercentChange(res);
            res.PostMarketLastTradeTime = Qitch.Timestamp(src, offset + 146);
            res.PostMarketLast = Qitch.Dec8double(src, offset + 154);
            res.PostMarketVolume = Qitch.Dec8double(src, offset + 199);
            res.PostMarketChange = Qitch.Dec8double(src, offset + 170);
            res.PostMarketPercentChange = PostMarketPercentChange(res);
            res.LastTradeExcode = Qitch.Excode(src, offset + 178);
            res.CurrencyID = Qitch.Currencyid(src, offset + 215);
            res.VwapVolume = Qitch.Dec8double(src, offset + 218);

            return res;
        }

        public int Type()
        {
            return 2;
        }

        #endregion

        private static double? Change(PriceData d)
        {
            if (d.Last == null || d.PreviousClose == null) return null;
            return d.Last - d.PreviousClose;
        }

        private static float? PercentChange(PriceData d)
        {
            if (d.Last != null && d.PreviousClose != null && d.PreviousClose != 0)
                return (float?)(((d.Last - d.PreviousClose) / d.PreviousClose) * 100);
            return null;
        }
        private static float? PreMarketPercentChange(PriceData d)
        {
            if (d.PreMarketLast != null && d.Close != null && d.Close != 0)
                return (float?)(((d.PreMarketLast - d.Close) / d.Close) * 100);
            else if (d.PreMarketLast != null && d.PreviousClose != null && d.PreviousClose != 0)
                return (float?)(((d.PreMarketLast - d.PreviousClose) / d.PreviousClose) * 100);
            return null;
        }

        private static float? PostMarketPercentChange(PriceData d)
        {
            if (d.Last != null && d.PostMarketLast != null && d.Last != 0)
                return (float?)(((d.PostMarketLast - d.Last) / d.Last) * 100);
            return null;
        }
    }
}
