using System;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Client.Qitch.MarketDataDefinition;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class BookOrderDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new BookOrder();

            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + 8);
            res.MarketMakerId = Qitch.Mmid(src, offset + 12);
            res.OrderId = Qitch.OrderIdLegacy(src, offset + 16);
            res.OrderSide = Qitch.Orderside(src, offset + 24);
            res.Price = Qitch.Dec8double(src, offset + 25);
            res.Size = Qitch.Int32(src, offset + 33);
            res.LastUpdate = Qitch.Timestamp(src, offset + 37);
            int? flags = Qitch.Int32(src, offset + 45);
            res.Flags = flags;
            if (flags.HasValue) res.IsDisplay = BookOrderDef.Flags.IsDisplay(flags.Value);
            res.OrderChangeType = Qitch.BookOrderChangeType(src, offset + 49);
            res.OrderReference = Qitch.Orderreference(src, offset + 50);
            res.Excode = Qitch.Excode(src, offset + 93);

            return res;
        }

        public int Type()
        {
            return 4;
        }

        #endregion
    }
}
