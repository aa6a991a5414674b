/*
 * Decodes a net-house position record into a NethousePosition message for one market-maker id on
 * one locate code. Buy and sell totals come in three kinds, each read at its own
 * NethousePositionDef offset: values through Dec8double, volumes through Int64 and transaction
 * counts through Int32. The decoder only copies fields; it neither adds block figures into the
 * overall ones nor checks that the buy and sell sides agree.
 */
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

            // The timestamp starts the record at offset; the locate code and market-maker id
            // follow at their own offsets.
            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.NethousePositionDef.SYMBOL_OFFSET);
            res.MarketMakerId = Qitch.Mmid(src, offset + MarketDataDefinition.NethousePositionDef.MMID_OFFSET);
            res.BuyValue = Qitch.Dec8double(src, offset + MarketDataDefinition.NethousePositionDef.BUYVALUE_OFFSET);
            res.BuyVolume = Qitch.Int64(src, offset + MarketDataDefinition.NethousePositionDef.BUYVOLUME_OFFSET);
            res.SellValue = Qitch.Dec8double(src, offset + MarketDataDefinition.NethousePositionDef.SELLVALUE_OFFSET);
            res.SellVolume = Qitch.Int64(src, offset + MarketDataDefinition.NethousePositionDef.SELLVOLUME_OFFSET);
            // Block value and volume are separate fields in the record, read the same way as the
            // overall buy and sell figures above.
            res.BuyBlockValue = Qitch.Dec8double(src, offset + MarketDataDefinition.NethousePositionDef.BUYBLOCKVALUE_OFFSET);
            res.BuyBlockVolume = Qitch.Int64(src, offset + MarketDataDefinition.NethousePositionDef.BUYBLOCKVOLUME_OFFSET);
            res.SellBlockValue = Qitch.Dec8double(src, offset + MarketDataDefinition.NethousePositionDef.SELLBLOCKVALUE_OFFSET);
            res.SellBlockVolume = Qitch.Int64(src, offset + MarketDataDefinition.NethousePositionDef.SELLBLOCKVOLUME_OFFSET);
            res.BuyTransactions = Qitch.Int32(src, offset + MarketDataDefinition.NethousePositionDef.BUYTRANSACTIONS_OFFSET);
            res.SellTransactions = Qitch.Int32(src, offset + MarketDataDefinition.NethousePositionDef.SELLTRANSACTIONS_OFFSET);
            res.BuyBlockTransactions = Qitch.Int32(src, offset + MarketDataDefinition.NethousePositionDef.BUYBLOCKTRANSACTIONS_OFFSET);
            res.SellBlockTransactions = Qitch.Int32(src, offset + MarketDataDefinition.NethousePositionDef.SELLBLOCKTRANSACTIONS_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.NethousePositionDef.TYPEID;
        }

        #endregion
    }
}
