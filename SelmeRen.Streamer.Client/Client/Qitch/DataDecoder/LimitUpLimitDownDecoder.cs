/*
 * Decodes a limit-up/limit-down record into a LimitUpLimitDown message, turning a flag byte into
 * two booleans.
 */
using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class LimitUpLimitDownDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new LimitUpLimitDown();

            // The locate code is read with the plain Int32 reader at the record start.
            res.LocateCode = Qitch.Int32(src, offset);
            res.EffectiveTime = Qitch.Timestamp(src, offset + MarketDataDefinition.LimitUpLimitDownDef.EFFECTIVETIME_OFFSET);
            res.LowerLimit = Qitch.Dec8double(src, offset + MarketDataDefinition.LimitUpLimitDownDef.LOWERLIMIT_OFFSET);
            res.UpperLimit = Qitch.Dec8double(src, offset + MarketDataDefinition.LimitUpLimitDownDef.UPPERLIMIT_OFFSET);
            var flags = Qitch.Sbyte(src, offset + MarketDataDefinition.LimitUpLimitDownDef.PRICEBANDINDICATOR_OFFSET);
            // Bit 0x1 marks the bid side and bit 0x2 the ask side as not executable; a flag value
            // of 3 sets both, and 2 sets only AskNotExecutable.
            res.BidNotExecutable = (flags & 0x1) > 0;
            res.AskNotExecutable = (flags & 0x2) > 0;

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.LimitUpLimitDownDef.TYPEID;
        }

        #endregion
    }
}
