/*
 * Byte offsets of the fields in a type 17 alert body, 51 bytes long; the trigger value fills its
 * last eight.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class AlertDef
    {
        public const int TYPEID = 17;

        public const int SYMBOL_OFFSET = 0;
        public const int TIMESTAMP_OFFSET = 26;
        public const int INSTRUMENTTYPE_OFFSET = 34;
        public const int ALERTID_OFFSET = 35;
        public const int TRIGGERVALUE_OFFSET = 43;

        public const int LENGTH = 51;
    }
}
