/*
 * Byte offsets in a 96-byte type 8 interval body: an eight-byte timestamp, a four-byte symbol,
 * then ten eight-byte prices, volumes, times and values from 12 to 92, and a four-byte period in
 * milliseconds at the end.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class IntervalDef
    {
        public const int TYPEID = 8;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int OPEN_OFFSET = 12;
        public const int LOW_OFFSET = 20;
        public const int HIGH_OFFSET = 28;
        public const int LAST_OFFSET = 36;
        public const int VOLUME_OFFSET = 44;
        public const int STARTTIME_OFFSET = 52;
        public const int OPENTIME_OFFSET = 60;
        public const int LASTTIME_OFFSET = 68;
        public const int TRADEVALUE_OFFSET = 76;
        public const int LONGDECIMALVOLUME_OFFSET = 84;
        public const int PERIODMS_OFFSET = 92;

        public const int LENGTH = 96;
    }
}
