/*
 * Byte offsets in a 96-byte type 9 body of buy and sell totals for one MMID. After the timestamp,
 * symbol and four-byte MMID come eight eight-byte value and volume fields from 16 to 80, then four
 * four-byte transaction counts filling 80 to 96.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class NethousePositionDef
    {
        public const int TYPEID = 9;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int MMID_OFFSET = 12;
        public const int BUYVALUE_OFFSET = 16;
        public const int BUYVOLUME_OFFSET = 24;
        public const int SELLVALUE_OFFSET = 32;
        public const int SELLVOLUME_OFFSET = 40;
        public const int BUYBLOCKVALUE_OFFSET = 48;
        public const int BUYBLOCKVOLUME_OFFSET = 56;
        public const int SELLBLOCKVALUE_OFFSET = 64;
        public const int SELLBLOCKVOLUME_OFFSET = 72;
        public const int BUYTRANSACTIONS_OFFSET = 80;
        public const int SELLTRANSACTIONS_OFFSET = 84;
        public const int BUYBLOCKTRANSACTIONS_OFFSET = 88;
        public const int SELLBLOCKTRANSACTIONS_OFFSET = 92;

        public const int LENGTH = 96;
    }
}
