/*
 * Heartbeat payload, type 101: one 8-byte timestamp at offset 0 and nothing else.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..7 - Timestamp Timestamp
    /// </summary>
    internal class HeartbeatDef
    {
        public const int TYPEID = 101;

        public const int TIMESTAMP_OFFSET = 0;
        public const int LENGTH = 8;
    }
}
