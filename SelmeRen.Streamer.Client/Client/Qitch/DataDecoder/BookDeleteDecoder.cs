using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class BookDeleteDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new BookDelete();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.OrderReference = Qitch.Orderreference(src, offset + 12);

            return res;
        }

        public int Type()
        {
            return 5;
        }

        #endregion
    }
}
