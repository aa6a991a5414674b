/*
 * Alert subscribe/unsubscribe response, type 118: code, a 40-byte reason and the request id at 44,
 * then a 12-byte operation at 48, ending at 48 + 12 = 60.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// 44..47 - Int RequestId
    /// 48..59 - String Operation
    /// </summary>
    internal class SubUnsubAlertResponseDef
    {
        public const int TYPEID = 118;

        public const int FIXED_OPERATION_LENGTH = 12;
        public const int CODE_OFFSET = 0;
        public const int REASON_OFFSET = 4;
        public const int REQUEST_ID_OFFSET = 44;
        public const int OPERATION_OFFSET = 48;
        public const int LENGTH = 60;
    }
}
