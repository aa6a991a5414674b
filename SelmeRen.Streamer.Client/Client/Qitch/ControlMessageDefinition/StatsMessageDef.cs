/*
 * Stats request payload, type 108: a single 4-byte request id at offset 0.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int RequestId
    /// </summary>
    internal class StatsMessageDef
    {
        public const int TYPEID = 108;
        public const int REQUEST_ID_OFFSET = 0;
        public const int LENGTH = 4;
    }
}
