/*
 * Byte offsets in a 77-byte type 7 MMQuote body. Prices and changes take eight bytes; sizes, MMID
 * and shares per size unit four; the indicator one; and the decimal bid and ask sizes the last
 * sixteen.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class MMQuoteDef
    {
        public const int TYPEID = 7;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int BIDPRICE_OFFSET = 12;
        public const int BIDSIZE_OFFSET = 20;
        public const int ASKPRICE_OFFSET = 24;
        public const int ASKSIZE_OFFSET = 32;
        public const int MMID_OFFSET = 36;
        public const int INDICATOR_OFFSET = 40;
        public const int BIDCHANGE_OFFSET = 41;
        public const int ASKCHANGE_OFFSET = 49;
        public const int SHARESPERSIZEUNIT_OFFSET = 57;
        public const int DECIMALBIDSIZE_OFFSET = 61;
        public const int DECIMALASKSIZE_OFFSET = 69;

        public const int LENGTH = 77;
    }
}
