namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Times exceed
    /// 4..7 - Int Max exceed
    /// 8..11 - Int Current delta
    /// 12..15 - Int Sending rate
    /// </summary>
    internal class SlowConnectionDef
    {
        public const int TYPEID = 111;
        public const int TIMES_EXCEED_OFFSET = 0;
        public const int MAX_EXCEED_OFFSET = 4;
        public const int CURRENT_DELTA_OFFSET = 8;
        public const int SENDING_RATE_OFFSET = 12;

        /// <summary>
        /// Four 4-byte ints back to back: 4 × 4 = 16.
        /// </summary>
        public const int LENGTH = 16;
    }
}
