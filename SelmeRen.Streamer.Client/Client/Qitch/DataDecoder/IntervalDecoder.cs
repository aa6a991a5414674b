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
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.Open = Qitch.Dec8double(src, offset + 12);
            res.Low = Qitch.Dec8double(src, offset + 20);
            res.High = Qitch.Dec8double(src, offset + 28);
            res.Last = Qitch.Dec8double(src, offset + 36);
            res.Volume = Qitch.Dec8double(src, offset + 84);
            res.StartTime = Qitch.Int64(src, offset + 52);
            res.OpenTime = Qitch.Int64(src, offset + 60);
            res.LastTime = Qitch.Int64(src, offset + 68);
            res.TradeValue = Qitch.Int64(src, offset + 76);
            res.Vwap = Vwap(res);
            res.PeriodMs = Qitch.Int32(src, offset + 92);

            return res;
        }

        public int Type()
        {
            return 8;
        }

        #endregion

        private static double? Vwap(Interval i)
        {
            if (i.TradeValue == null) return null;
            if (i.Volume == null || i.Volume == 0) return null;
            return i.TradeValue / i.Volume;
        }
    }
}
