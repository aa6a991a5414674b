/*
 * Resubscribe payload, type 112: only an 8-byte timestamp at offset 0.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..7 - Timestamp Timestamp
    /// </summary>
    internal class ResubscribeMessageDef
    {
        public const int TYPEID = 112;

        public const int TIMESTAMP_OFFSET = 0;
        public const int LENGTH = 8;
    }
}
