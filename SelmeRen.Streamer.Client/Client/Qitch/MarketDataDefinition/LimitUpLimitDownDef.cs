/*
 * Byte offsets in a 29-byte type 14 price-band body keyed by a four-byte locate code, with a
 * one-byte indicator and eight-byte time and limits.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class LimitUpLimitDownDef
    {
        public const int TYPEID = 14;

        public const int LOCATECODE_OFFSET = 0;
        public const int PRICEBANDINDICATOR_OFFSET = 4;
        public const int EFFECTIVETIME_OFFSET = 5;
        public const int LOWERLIMIT_OFFSET = 13;
        public const int UPPERLIMIT_OFFSET = 21;

        public const int LENGTH = 29;

        public class Flags 
        {
            public const int BID_NOT_EXECUTABLE = 0x1;
            public const int ASK_NOT_EXECUTABLE = 0x2;
        }
    }
}
