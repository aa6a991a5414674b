/*
 * Byte offsets in a 107-byte type 11 symbol-status body: a four-byte locate code, three one-byte
 * status fields, an eight-byte price and times, a 50-byte note at 31 and a 26-byte symbol at 81.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class SymbolStatusDef
    {
        public const int TYPEID = 11;

        public const int LOCATE_CODE_OFFSET = 0;
        public const int HALTSTATUS_OFFSET = 4;
        public const int HALTINDICATOR_OFFSET = 5;
        public const int REGSHOSTATUS_OFFSET = 6;
        public const int CLOSINGCALCULATEDPRICE_OFFSET = 7;
        public const int EFFECTIVETIME_OFFSET = 15;
        public const int OPENINGTIME_OFFSET = 23;
        public const int NOTE_OFFSET = 31;
        public const int SYMBOL_OFFSET = 81;

        public const int LENGTH = 107;
    }
}
