/*
 * Same layout as the exchange subscribe response, under type 116: code, 40-byte reason and request
 * id at 44, 48 bytes fixed.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// 44..47 - Int RequestId
    /// </summary>
    internal class ExchangeUnsubscribeResponseDef
    {
        public const int TYPEID = 116;

        public const int CODE_OFFSET = 0;
        public const int REASON_OFFSET = 4;
        public const int REQUEST_ID_OFFSET = 44;

        public const int FIXED_LENGTH = 48;
    }
}
