/*
 * Byte offsets in a 50-byte type 13 last-sale body; the tick takes one byte at 36, the last-trade
 * exchange code five, and the decimal accumulated volume the last eight.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class LastSaleDef
    {
        public const int TYPEID = 13;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int LAST_OFFSET = 12;
        public const int PREVCLOSE_OFFSET = 20;
        public const int ACCUMULATEDVOLUME_OFFSET = 28;
        public const int TICK_OFFSET = 36;
        public const int LASTTRADE_EXCODE_OFFSET = 37;
        public const int DECIMALACCUMULATEDVOLUME_OFFSET = 42;

        public const int LENGTH = 50;
    }
}
