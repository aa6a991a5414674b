/*
 * Byte offsets in a type 16 imbalance body keyed by a four-byte locate code; LENGTH 58 + 26 is the
 * start of the trailing symbol plus its 26 bytes, 84 in all. Order side takes one byte, paired
 * volume four.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class ImbalanceStatusDef
    {
        public const int TYPEID = 16;
        public const int LOCATECODE_OFFSET = 0;
        public const int IMBALANCE_TYPE_OFFSET = 4;
        public const int TIMESTAMP_OFFSET = 5;
        public const int REFERENCEPRICE_OFFSET = 13;
        public const int SIZE_OFFSET = 21;
        public const int ORDERSIDE_OFFSET = 29;
        public const int PAIREDVOLUME_OFFSET = 30;
        public const int NEARINDICATIVEPRICE_OFFSET = 34;
        public const int FARINDICATIVEPRICE_OFFSET = 42;
        public const int PRICEVARIATION_OFFSET = 50;
        public const int SYMBOL_OFFSET = 58;
        public const int LENGTH = 58 + 26;
    }
}
