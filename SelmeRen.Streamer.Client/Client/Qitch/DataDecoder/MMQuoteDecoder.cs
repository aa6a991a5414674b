using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class MMQuoteDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new MMQuote();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.BidPrice = Qitch.Dec8double(src, offset + 12);
            res.BidSize = Qitch.Dec8double(src, offset + 61);
            res.AskPrice = Qitch.Dec8double(src, offset + 24);
            res.AskSize = Qitch.Dec8double(src, offset + 69);
            res.MarketMakerId = Qitch.Mmid(src, offset + 36);
            res.Indicator = Qitch.Asciichar(src, offset + 40);
            res.BidChange = Qitch.Dec8double(src, offset + 41);
            res.AskChange = Qitch.Dec8double(src, offset + 49);
            res.SharesPerSizeUnit = Qitch.Int32(src, offset + 57);

            return res;
        }

        public int Type()
        {
            return 7;
        }

        #endregion
    }
}
