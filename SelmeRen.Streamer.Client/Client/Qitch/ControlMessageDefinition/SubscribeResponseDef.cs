namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// 44..47 - Int RequestId
    /// 48..51 - Int NumberOfEntitlements
    /// 52..55 - Int NumberOfRejectedSymbols
    /// 56..59 - Int NumberOfInvalidSymbols
    /// ----- End of fixed length -----
    /// Var length InvalidSymbols
    /// </summary>
    internal class SubscribeResponseDef
    {
        public const int TYPEID = 103;

        public const int CODE_OFFSET = 0;
        public const int REASON_OFFSET = 4;
        public const int REQUEST_ID_OFFSET = 44;
        public const int NUMBER_OF_ENTITLEMENTS_OFFSET = 48;
        public const int NUMBER_OF_REJECTED_SYMBOLS_OFFSET = 52;
        /// <summary>
        /// This count says how many invalid symbols follow the fixed part.
        /// </summary>
        public const int NUMBER_OF_INVALID_SYMBOLS_OFFSET = 56;
        /// <summary>
        /// The fixed part ends at 56 + 4 = 60. Invalid symbols start there.
        /// </summary>
        public const int FIXED_LENGTH = 60;
    }
}
