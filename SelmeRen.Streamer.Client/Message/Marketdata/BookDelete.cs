/*
 * Book deletion message identifying the order by OrderReference, with a Timestamp. The order side
 * and delete type properties remain but are marked Obsolete for callers.
 */
using System;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class BookDelete : MarketdataMessage
    {
        public BookDelete()
        {
        }

        public long? Timestamp { get; internal set; }
        public string OrderReference { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

        [Obsolete]
        public OrderSide? OrderType { get; internal set; }

        [Obsolete]
        public BookDeleteType? DeleteType { get; internal set; }
    }
}
