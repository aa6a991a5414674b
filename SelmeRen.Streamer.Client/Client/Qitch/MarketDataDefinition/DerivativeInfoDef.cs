/*
 * Offsets in a 67-byte type 12 body: four-byte symbol, 26-byte root symbol, eight-byte expiration,
 * delivery, open interest and minimum tick, four-byte contract size, one-byte call/put indicator.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class DerivativeInfoDef
    {
        public const int TYPEID = 12;

        public const int SYMBOL_OFFSET = 0;
        public const int ROOTSYMBOL_OFFSET = 4;
        public const int EXPIRATION_OFFSET = 30;
        public const int DELIVERY_OFFSET = 38;
        public const int OPENINTEREST_OFFSET = 46;
        public const int CONTRACTSIZE_OFFSET = 54;
        public const int CALLPUTINDICATOR_OFFSET = 58;
        public const int MINTICKSIZE_OFFSET = 59;

        public const int LENGTH = 67;
    }
}
