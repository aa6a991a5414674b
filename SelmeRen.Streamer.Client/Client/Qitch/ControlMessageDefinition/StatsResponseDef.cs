/*
 * Stats response payload, type 109. It starts with a code, a 40-byte reason and a request id, as
 * in the other responses, followed by six 4-byte counters.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// 44..47 - Int RequestId
    /// </summary>
    internal class StatsResponseDef
    {
        public const int TYPEID = 109;

        public const int CODE_OFFSET = 0;
        public const int REASON_OFFSET = 4;
        public const int REQUEST_ID_OFFSET = 44;
        /// <summary>
        /// The counters sit at 48, 52, 56, 60, 64 and 68. The last one ends at 68 + 4 = 72, which
        /// is LENGTH.
        /// </summary>
        public const int NUMBER_OF_SUBSCRIBED_L1_OFFSET = 48;
        public const int NUMBER_OF_AVAILABLE_L1_OFFSET = 52;
        public const int NUMBER_OF_SUBSCRIBED_L2_OFFSET = 56;
        public const int NUMBER_OF_AVAILABLE_L2_OFFSET = 60;
        public const int NUMBER_OF_OPENED_CONNECTIONS = 64;
        public const int NUMBER_OF_AVAILABLE_CONNECTIONS = 68;

        public const int LENGTH = 72;
    }
}
