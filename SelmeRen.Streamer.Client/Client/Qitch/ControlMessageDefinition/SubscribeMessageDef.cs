namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
{
    /// <summary>
    /// 0..3 - RequestId
    /// 4 - Action
    /// 5..Null - Mimetype
    /// 25 - SkipHeavyInitialLoad
    /// 26..29 - Conflation
    /// 30..33 - Number of symbols
    /// 34..37 - Number of types
    /// ----- End of fixed length -----
    /// Var length symbols
    /// Var length types
    /// </summary>
    internal class SubscribeMessageDef
    {
        public const int TYPEID = 102;

        public const int REQUEST_ID_OFFSET = 0;
        public const int ACTION_OFFSET = 4;
        /// <summary>
        /// Mimetype has 20 bytes reserved, 5..24, before the one-byte skip flag at 25.
        /// </summary>
        public const int MIMETYPE_OFFSET = 5;
        public const int SKIP_HEAVY_INITIAL_LOAD_OFFSET = 25;
        /// <summary>
        /// Conflation follows the one-byte flag, so it starts at 26.
        /// </summary>
        public const int CONFLATION_OFFSET = 26;
        /// <summary>
        /// The two counts say how many variable-length symbols, then types, follow the fixed part.
        /// </summary>
        public const int NUMBER_OF_SYMBOLS_OFFSET = 30;
        public const int NUMBER_OF_TYPES_OFFSET = 34;
        public const int FIXED_LENGTH = 35;
    }
}
