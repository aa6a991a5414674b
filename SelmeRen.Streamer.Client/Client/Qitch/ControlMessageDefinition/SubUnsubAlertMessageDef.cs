/*
 * Alert subscribe/unsubscribe request, type 117: request id at 0, an 11-byte operation at 4 and a
 * 20-byte mimetype at 15, 35 bytes in all.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - RequestId
    /// 4..14 - Operation
    /// 15..34 - Mimetype
    /// </summary>
    internal class SubUnsubAlertMessageDef
    {
        public const int TYPEID = 117;

        public const int FIXED_OPERATION_LENGTH = 11;
        public const int REQUEST_ID_OFFSET = 0;
        public const int OPERATION_OFFSET = 4;
        public const int MIMETYPE_OFFSET = 15;

        public const int FIXED_LENGTH = 35;
    }
}
