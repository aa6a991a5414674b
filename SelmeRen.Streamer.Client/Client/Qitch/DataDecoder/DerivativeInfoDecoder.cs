using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class DerivativeInfoDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new DerivativeInfo();

            res.LocateCode = Qitch.Locatecode(src, offset);
            res.RootSymbol = Qitch.Symbol(src, offset + 4);
            res.Exiration = Qitch.Timestamp(src, offset + 30);
            res.Delivery = Qitch.Timestamp(src, offset + 38);
            res.OpenInterest = Qitch.Int64(src, offset + 46);
            res.ContractSize = Qitch.Int32(src, offset + 54);
            res.CallPutIndicator = Qitch.Asciichar(src, offset + 58);
            res.MinTickSize = Qitch.Dec8double(src, offset + 59);

            return res;
        }

        public int Type()
        {
            return 12;
        }

        #endregion
    }
}
