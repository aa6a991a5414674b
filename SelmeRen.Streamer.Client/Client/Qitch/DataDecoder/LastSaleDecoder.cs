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
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.Last = Qitch.Dec8double(src, offset + 12);
            var prevClose = Qitch.Dec8double(src, offset + 20);
            res.AccumulatedVolume = Qitch.Dec8double(src, offset + 42);
            res.Tick = Qitch.Tick(src, offset + 36);
            res.Change = Change(res, prevClose);
            res.PercentageChange = PercentChange(res, prevClose);
            res.LastTradeExcode = Qitch.Excode(src, offset + 37);

            return res;
        }

        public int Type()
        {
            return 13;
        }

        #endregion

        private static double? Change(LastSale d, double previousClose)
        {
            if (d.Last == null) return null;
            return d.Last - previousClose;
        }

        private static float? PercentChange(LastSale d, double previousClose)
        {
            if (d.Last == null || previousClose == 0) return null;
            return (float?)(((d.Last - previousClose) / previousClose) * 100);
        }
    }
}
