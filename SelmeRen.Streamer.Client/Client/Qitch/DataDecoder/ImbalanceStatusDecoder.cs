/*
 * Decodes an imbalance-status record into an ImbalanceStatus message by reading each field at an
 * ImbalanceStatusDef offset. The locate code opens the record at offset, the timestamp sits later
 * in it, and the symbol text is read last, so the message carries both the locate code and the
 * symbol.
 */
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
            // The imbalance type is read with its own Qitch reader rather than as a raw number.
            res.ImbalanceType = Qitch.Imbalancetype(src, offset + MarketDataDefinition.ImbalanceStatusDef.IMBALANCE_TYPE_OFFSET);
            // Here the timestamp is not the first field, unlike the book and quote records, so it
            // needs its TIMESTAMP_OFFSET.
            res.Timestamp = Qitch.Timestamp(src, offset + MarketDataDefinition.ImbalanceStatusDef.TIMESTAMP_OFFSET);
            res.ReferencePrice = Qitch.Dec8double(src, offset + MarketDataDefinition.ImbalanceStatusDef.REFERENCEPRICE_OFFSET);
            res.Size = Qitch.Int64(src, offset + MarketDataDefinition.ImbalanceStatusDef.SIZE_OFFSET);
            res.Side = Qitch.Orderside(src, offset + MarketDataDefinition.ImbalanceStatusDef.ORDERSIDE_OFFSET);
            res.PairedVolume = Qitch.Int32(src, offset + MarketDataDefinition.ImbalanceStatusDef.PAIREDVOLUME_OFFSET);
            res.NearIndicativePrice = Qitch.Dec8double(src, offset + MarketDataDefinition.ImbalanceStatusDef.NEARINDICATIVEPRICE_OFFSET);
            res.FarIndicativePrice = Qitch.Dec8double(src, offset + MarketDataDefinition.ImbalanceStatusDef.FARINDICATIVEPRICE_OFFSET);
            res.PriceVariation = Qitch.Dec8double(src, offset + MarketDataDefinition.ImbalanceStatusDef.PRICEVARIATION_OFFSET);
            res.Symbol = Qitch.Symbol(src, offset + MarketDataDefinition.ImbalanceStatusDef.SYMBOL_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.ImbalanceStatusDef.TYPEID;
        }
        #endregion
    }
}
