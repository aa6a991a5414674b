/*
 * Offsets for the exchange subscribe request payload, type 114: request id at 0, a one-byte action
 * at 4, mimetype from 5, conflation at 25 and exchange codes from 29.
 */
namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - RequestId
    /// 4 - Action
    /// 5..Null - Mimetype
    /// 25..28 - Conflation
    /// 29..Null - Exchange Codes
    /// </summary>
    internal class ExchangeSubscribeMessageDef
    {
        public const int TYPEID = 114;

        public const int REQUEST_ID_OFFSET = 0;
        public const int ACTION_OFFSET = 4;
        public const int MIMETYPE_OFFSET = 5;
        public const int CONFLATION_OFFSET = 25;
        public const int EXCODE_OFFSET = 29;
        public const int FIXED_LENGTH = 34;
    }
}
