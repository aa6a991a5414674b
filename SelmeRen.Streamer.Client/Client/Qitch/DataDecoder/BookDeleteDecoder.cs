/*
 * Turns a book-delete record in a byte buffer into a BookDelete message by reading three fields at
 * fixed positions from the record start.
 */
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

            // The timestamp sits at the record start, at offset itself; the other fields use
            // BookDeleteDef offsets added to offset.
            res.Timestamp = Qitch.Timestamp(src, offset);
            res.LocateCode = Qitch.Locatecode(src, offset + MarketDataDefinition.BookDeleteDef.SYMBOL_OFFSET);
            res.OrderReference = Qitch.Orderreference(src, offset + MarketDataDefinition.BookDeleteDef.ORDER_REFERENCE_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.BookDeleteDef.TYPEID;
        }

        #endregion
    }
}
