/*
 * Byte offsets in a 69-byte type 1 quote body. Ask fields come before bid fields with the same
 * shape: one-byte condition, five-byte exchange code, eight-byte price and four-byte size, so each
 * of those bid offsets is its ask offset plus 18.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class QuoteDef
    {
        public const int TYPEID = 1;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int ASKCONDITION_OFFSET = 12;
        public const int ASKEXCODE_OFFSET = 13;
        public const int ASKPRICE_OFFSET = 18;
        public const int ASKSIZE_OFFSET = 26;
        public const int BIDCONDITION_OFFSET = 30;
        public const int BIDEXCODE_OFFSET = 31;
        public const int BIDPRICE_OFFSET = 36;
        public const int BIDSIZE_OFFSET = 44;
        public const int INDICATOR_OFFSET = 48; //C===L
        public const int SHARESPERSIZEUNIT_OFFSET = 49;
        public const int DECIMALASKSIZE_OFFSET = 53;
        public const int DECIMALBIDSIZE_OFFSET = 61;

        public const int LENGTH = 69;
    }
}
