/*
 * Decodes a derivative-info record into a DerivativeInfo message, reading each contract attribute
 * at a fixed DerivativeInfoDef offset; nothing is derived or validated.
 */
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

            // Unlike the book decoders, this record starts with the locate code rather than a
            // timestamp, so it is read at offset with no added position.
            res.LocateCode = Qitch.Locatecode(src, offset);
            res.RootSymbol = Qitch.Symbol(src, offset + MarketDataDefinition.DerivativeInfoDef.ROOTSYMBOL_OFFSET);
            // Expiration and delivery are decoded with the same timestamp reader; the result goes
            // into the property spelled Exiration.
            res.Exiration = Qitch.Timestamp(src, offset + MarketDataDefinition.DerivativeInfoDef.EXPIRATION_OFFSET);
            res.Delivery = Qitch.Timestamp(src, offset + MarketDataDefinition.DerivativeInfoDef.DELIVERY_OFFSET);
            res.OpenInterest = Qitch.Int64(src, offset + MarketDataDefinition.DerivativeInfoDef.OPENINTEREST_OFFSET);
            res.ContractSize = Qitch.Int32(src, offset + MarketDataDefinition.DerivativeInfoDef.CONTRACTSIZE_OFFSET);
            res.CallPutIndicator = Qitch.Asciichar(src, offset + MarketDataDefinition.DerivativeInfoDef.CALLPUTINDICATOR_OFFSET);
            res.MinTickSize = Qitch.Dec8double(src, offset + MarketDataDefinition.DerivativeInfoDef.MINTICKSIZE_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.DerivativeInfoDef.TYPEID;
        }

        #endregion
    }
}
