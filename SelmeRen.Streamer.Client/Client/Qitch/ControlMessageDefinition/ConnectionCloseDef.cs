/*
 * Connection-close payload layout, type 106: a 4-byte code at 0 and a reason at 4 to 43, 44 bytes
 * in all.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// </summary>
    internal class ConnectionCloseDef
    {
        public const int TYPEID = 106;
        public const int CODE_OFFSET = 0;
        public const int REASON_OFFSET = 4;
        public const int LENGTH = 44;
    }
}
