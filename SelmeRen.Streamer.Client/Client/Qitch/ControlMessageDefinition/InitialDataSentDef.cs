/*
 * Initial-data-sent payload, type 110: an 8-byte timestamp at 0, then a 4-byte request id at 8, 12
 * bytes in all.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..7 - Timestamp Timestamp
    /// 8..11 - Int RequestId
    /// </summary>
    internal class InitialDataSentDef
    {
        public const int TYPEID = 110;

        public const int TIMESTAMP_OFFSET = 0;
        public const int REQUEST_ID_OFFSET = 8;
        public const int LENGTH = 12;
    }
}
