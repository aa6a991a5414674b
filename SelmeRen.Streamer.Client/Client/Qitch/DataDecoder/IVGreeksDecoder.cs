using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class IVGreeksDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new IVGreeks();

            res.LocateCode = Qitch.Locatecode(src, offset);
            res.LastCalculation = Qitch.Timestamp(src, offset + 76);
            res.Delta = Qitch.Dec8double(src, offset + 4);
            res.Gamma = Qitch.Dec8double(src, offset + 12);
            res.Vega = Qitch.Dec8double(src, offset + 20);
            res.Rho = Qitch.Dec8double(src, offset + 28);
            res.Theta = Qitch.Dec8double(src, offset + 36);
            res.ImpliedVolatility = Qitch.Dec8double(src, offset + 44);
            res.ImpliedVolatilityChange = Qitch.Dec8double(src, offset + 52);
            res.BidImpliedVolatility = Qitch.Dec8double(src, offset + 60);
            res.AskImpliedVolatility = Qitch.Dec8double(src, offset + 68);
            res.Mark = Qitch.Dec8double(src, offset + 84);
            res.IntrinsicValue = Qitch.Dec8double(src, offset + 92);
            res.ExtrinsicValue = Qitch.Dec8double(src, offset + 100);
            res.PreviousMark = Qitch.Dec8double(src, offset + 108);
            res.MarkChange = Qitch.Dec8double(src, offset + 116);
            res.MarkChangePercent = Qitch.Dec8double(src, offset + 124);

            return res;
        }

        public int Type()
        {
            return 15;
        }

        #endregion
    }
}
