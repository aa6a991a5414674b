/*
 * Decodes a market-maker quote record into an MMQuote message; every field is read at a fixed
 * MMQuoteDef offset from the record start, and nothing is derived.
 */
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
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.MMQuoteDef.SYMBOL_OFFSET);
            // Prices and sizes both go through the Dec8double reader; the sizes come from the
            // DECIMAL* offsets.
            res.BidPrice = Qitch.Dec8double(src, offset + MarketDataDefinition.MMQuoteDef.BIDPRICE_OFFSET);
            res.BidSize = Qitch.Dec8double(src, offset + MarketDataDefinition.MMQuoteDef.DECIMALBIDSIZE_OFFSET);
            res.AskPrice = Qitch.Dec8double(src, offset + MarketDataDefinition.MMQuoteDef.ASKPRICE_OFFSET);
            res.AskSize = Qitch.Dec8double(src, offset + MarketDataDefinition.MMQuoteDef.DECIMALASKSIZE_OFFSET);
            res.MarketMakerId = Qitch.Mmid(src, offset + MarketDataDefinition.MMQuoteDef.MMID_OFFSET);
            res.Indicator = Qitch.Asciichar(src, offset + MarketDataDefinition.MMQuoteDef.INDICATOR_OFFSET);
            // BidChange and AskChange are read from the record, not computed from earlier quotes,
            // so the decoder keeps no state between calls.
            res.BidChange = Qitch.Dec8double(src, offset + MarketDataDefinition.MMQuoteDef.BIDCHANGE_OFFSET);
            res.AskChange = Qitch.Dec8double(src, offset + MarketDataDefinition.MMQuoteDef.ASKCHANGE_OFFSET);
            // SharesPerSizeUnit is stored beside the sizes; the decoder does not multiply the
            // sizes by it.
            res.SharesPerSizeUnit = Qitch.Int32(src, offset + MarketDataDefinition.MMQuoteDef.SHARESPERSIZEUNIT_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.MMQuoteDef.TYPEID;
        }

        #endregion
    }
}
