using System;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Client.Qitch.MarketDataDefinition;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    internal class ImbalanceStatusDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new ImbalanceStatus();

            res.LocateCode = Qitch.Locatecode(src, offset);
            res.ImbalanceType = Qitch.Imbalancetype(src, offset + 4);
            res.Timestamp = Qitch.Timestamp(src, offset + 5);
            res.ReferencePrice = Qitch.Dec8double(src, offset + 13);
            res.Size = Qitch.Int64(src, offset + 21);
            res.Side = Qitch.Orderside(src, offset + 29);
            res.PairedVolume = Qitch.Int32(src, offset + 30);
            res.NearIndicativePrice = Qitch.Dec8double(src, offset + 34);
            res.FarIndicativePrice = Qitch.Dec8double(src, offset + 42);
            res.PriceVariation = Qitch.Dec8double(src, offset + 50);
            res.Symbol = Qitch.Symbol(src, offset + 58);

            return res;
        }

        public int Type()
        {
            return 16;
        }
        #endregion
    }
}
