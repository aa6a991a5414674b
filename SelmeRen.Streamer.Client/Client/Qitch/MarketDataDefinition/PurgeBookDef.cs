namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    /// <summary>
    /// type6 is always responsible for a symbol, it indicates that the component receiving should purge its book for that symbol
    /// of all entries
    /// </summary>
    class PurgeBookDef
    {
        public const int TYPEID = 6;
        /// <summary>
        /// The body is only the 4-byte symbol field, so LENGTH equals its width.
        /// </summary>
        public const int SYMBOL_OFFSET = 0;
        public const int LENGTH = 4;
    }
}
