/*
 * Flow message payload, type 107: a single 4-byte sequence number at offset 0.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Sequence
    /// </summary>
    internal class FlowMessageDef
    {
        public const int TYPEID = 107;
        public const int SEQUENCE_NUMBER_OFFSET = 0;
        public const int LENGTH = 4;
    }
}
