/*
 * Byte offsets in a 132-byte type 15 body that starts with a four-byte locate code instead of a
 * symbol. Sixteen eight-byte values follow back to back, so each offset is 4 plus eight times its
 * position, e.g. theta, the fifth, at 4 + 8*4 = 36.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class IVGreeksDef
    {
        public const int TYPEID = 15;

        public const int LOCATECODE_OFFSET = 0;
        public const int DELTA_OFFSET = 4;
        public const int GAMMA_OFFSET = 12;
        public const int VEGA_OFFSET = 20;
        public const int RHO_OFFSET = 28;
        public const int THETA_OFFSET = 36;
        public const int IMPLIED_VOLATILITY_OFFSET = 44;
        public const int IMPLIED_VOLATILITY_CHANGE_OFFSET = 52;
        public const int BID_IMPLIED_VOLATILITY_OFFSET = 60;
        public const int ASK_IMPLIED_VOLATILITY_OFFSET = 68;
        public const int LAST_CALCULATION_OFFSET = 76;
        public const int MARK_OFFSET = 84;
        public const int INTRINSIC_VALUE_OFFSET = 92;
        public const int EXTRINSIC_VALUE_OFFSET = 100;
        public const int PREVIOUS_MARK_OFFSET = 108;
        public const int MARK_CHANGE_OFFSET = 116;
        public const int MARK_CHANGE_PERCENT_OFFSET = 124;

        public const int LENGTH = 132;
    }
}
