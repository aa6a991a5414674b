/*
 * Builds a BookOrder message from one book-order record, reading each field at a BookOrderDef
 * offset from the record start and deriving a display flag from the raw flags word.
 */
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

            // The timestamp is the first field, at offset itself; every other field is found by
            // adding its BookOrderDef offset.
            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.BookOrderDef.SYMBOL_OFFSET);
            res.MarketMakerId = Qitch.Mmid(src, offset + MarketDataDefinition.BookOrderDef.MMID_OFFSET);
            res.OrderId = Qitch.OrderIdLegacy(src, offset + MarketDataDefinition.BookOrderDef.ORDERID_OFFSET);
            res.OrderSide = Qitch.Orderside(src, offset + MarketDataDefinition.BookOrderDef.SIDE_OFFSET);
            res.Price = Qitch.Dec8double(src, offset + MarketDataDefinition.BookOrderDef.PRICE_OFFSET);
            res.Size = Qitch.Int32(src, offset + MarketDataDefinition.BookOrderDef.SIZE_OFFSET);
            res.LastUpdate = Qitch.Timestamp(src, offset + MarketDataDefinition.BookOrderDef.LASTUPDATE_OFFSET);
            // The flags are held as an int? so the raw value is stored on the message, and
            // IsDisplay is derived only when a value is present; with no value IsDisplay is never
            // assigned here.
            int? flags = Qitch.Int32(src, offset + MarketDataDefinition.BookOrderDef.FLAGS_OFFSET);
            res.Flags = flags;
            if (flags.HasValue) res.IsDisplay = BookOrderDef.Flags.IsDisplay(flags.Value);
            res.OrderChangeType = Qitch.BookOrderChangeType(src, offset + MarketDataDefinition.BookOrderDef.CHANGE_TYPE_OFFSET);
            res.OrderReference = Qitch.Orderreference(src, offset + MarketDataDefinition.BookOrderDef.ORDER_REFERENCE_OFFSET);
            res.Excode = Qitch.Excode(src, offset + MarketDataDefinition.BookOrderDef.EXCODE_OFFSET);

            return res;
        }

        /// <summary>
        /// Reports the BookOrderDef type id that this decoder pairs with.
        /// </summary>
        public int Type()
        {
            return MarketDataDefinition.BookOrderDef.TYPEID;
        }

        #endregion
    }
}
