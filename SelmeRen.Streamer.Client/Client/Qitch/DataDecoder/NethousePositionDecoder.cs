using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class NethousePositionDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new NethousePosition();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.MarketMakerId = Qitch.Mmid(src, offset + 12);
            res.BuyValue = Qitch.Dec8double(src, offset + 16);
            res.BuyVolume = Qitch.Int64(src, offset + 24);
            res.SellValue = Qitch.Dec8double(src, offset + 32);
            res.SellVolume = Qitch.Int64(src, offset + 40);
            res.BuyBlockValue = Qitch.Dec8double(src, offset + 48);
            res.BuyBlockVolume = Qitch.Int64(src, offset + 56);
            res.SellBlockValue = Qitch.Dec8double(src, offset + 64);
            res.SellBlockVolume = Qitch.Int64(src, offset + 72);
            res.BuyTransactions = Qitch.Int32(src, offset + 80);
            res.SellTransactions = Qitch.Int32(src, offset + 84);
            res.BuyBlockTransactions = Qitch.Int32(src, offset + 88);
            res.SellBlockTransactions = Qitch.Int32(src, offset + 92);

            return res;
        }

        public int Type()
        {
            return 9;
        }

        #endregion
    }
}
