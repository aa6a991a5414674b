/*
 * Reads the exchange code and symbol out of a purge-book message, decoding each only when first
 * read. Set clears the cache, passes the buffer to a GenericDataMessageDecoder, and lengthens the
 * symbol when that decoder reports the long format.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    /// <summary>
    /// A decoder for PURGEBOOK_MSG
    /// </summary>
    internal class PurgeBookDecoder
    {
        public const byte MSG_TYPE = 18;

        /// <summary>
        /// Supplies IsLongFormat, which Set uses to choose the symbol length.
        /// </summary>
        private readonly GenericDataMessageDecoder generic;
        private byte[] buffer = null;
        private int symbollengthadjustment = 0;

        // Cached fields
        private bool excodevalid = false;
        private string excode;
        private bool symbolvalid = false;
        private string symbol;

        public PurgeBookDecoder()
        {
            this.generic = new GenericDataMessageDecoder();
        }

        public PurgeBookDecoder Set(byte[] buffer)
        {
            this.Clear();
            this.generic.Set(buffer);
            // In long format the symbol grows by LONG_SYMBOL_LENGTH_ADJUSTMENT. The exchange code
            // comes before it, so its offset never changes.
            this.symbollengthadjustment = this.generic.IsLongFormat ?  MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;            
            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Drops the buffer and cached strings, so Set is needed before the getters read again.
        /// </summary>
        public PurgeBookDecoder Clear()
        {
            this.generic.Clear();
            this.symbollengthadjustment = 0;
            this.excodevalid = false;
            this.excode = null;
            this.symbolvalid = false;
            this.symbol = null;
            this.buffer = null;

            return this;
        }      

        public GenericDataMessageDecoder Generic
        {
            get { return this.generic; }
        }

        /// <summary>
        /// Decodes PURGEBOOK_MSG.excode as a QMExchangeStrDecoder
        /// <summary>
        public string Excode
        {
            get
            {
                if (!this.excodevalid)
                {
                    this.excode = MelletiaWireformat.String(
                            this.buffer,
                            PurgeBookDecoder.EXCODE_OFFSET,
                            MelletiaWireformat.EXCODE_LENGTH);
                    this.excodevalid = true;
                }

                return this.excode;
            }
        }

        /// <summary>
        /// Decodes PURGEBOOK_MSG.symbol as a QMSymbolStrDecoder
        /// <summary>
        public string Symbol
        {
            get
            {
                if (!this.symbolvalid)
                {
                    // The symbol length is SYMBOL_LENGTH plus the adjustment chosen in Set.
                    this.symbol = MelletiaWireformat.String(
                            this.buffer,
                            PurgeBookDecoder.SYMBOL_OFFSET,
                            MelletiaWireformat.SYMBOL_LENGTH + symbollengthadjustment);
                    this.symbolvalid = true;
                }

                return this.symbol;
            }
        }

        /// <summary>
        /// The exchange code starts at byte 1, after the first byte of the message.
        /// </summary>
        public static readonly int EXCODE_OFFSET = 1;

        public static readonly int SYMBOL_OFFSET =
            PurgeBookDecoder.EXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;

        public static readonly int LENGTH =
            PurgeBookDecoder.SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;

        /// <summary>
        /// The size of a long-format message: LENGTH plus the same adjustment Set adds to the
        /// symbol.
        /// </summary>
        public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;
    }
}
