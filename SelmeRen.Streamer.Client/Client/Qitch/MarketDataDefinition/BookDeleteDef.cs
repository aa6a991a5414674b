/*
 * Byte offsets in a 55-byte type 5 book-delete body; the order reference runs from byte 12 to the
 * end.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class BookDeleteDef
    {
        public const int TYPEID = 5;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int ORDER_REFERENCE_OFFSET = 12;

        public const int LENGTH = 55;
    }
}
