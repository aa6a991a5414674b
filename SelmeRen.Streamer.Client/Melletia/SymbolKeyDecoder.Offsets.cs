/*
 * Byte positions of the symbol key fields, each starting where the previous width ends: exchange
 * at 1, currency at 6, timestamp at 9, symbol at 17 and instrument type at 29, for a length of 30.
 */
namespace SelmeRen.Streamer.Melletia
{
    internal partial class SymbolKeyDecoder
    {
        public static readonly int EXCODE_OFFSET = 1;

        public static readonly int CURRENCY_OFFSET = EXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;

        public static readonly int TIMESTAMP_OFFSET = CURRENCY_OFFSET + MelletiaWireformat.CURRENCY_LENGTH;

        public static readonly int SYMBOL_OFFSET = TIMESTAMP_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int INSTRUMENTTYPE_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;

        public static readonly int LENGTH = INSTRUMENTTYPE_OFFSET + 1;

        /// <summary>
        /// The long format adds 14 symbol bytes, giving 44.
        /// </summary>
        public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;
    }
}
