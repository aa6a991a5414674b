// -----------------------------------------------------------------------
// <summary>Provides access to the fields of a symbol containers.</summary>
// -----------------------------------------------------------------------
namespace SelmeRen.Streamer.Melletia
{
    internal partial class SymbolKeyDecoder
    {
        private readonly GenericDataMessageDecoder generic;

        private byte[] buffer;
        /// <summary>
        /// Extra symbol bytes in long-format messages, added to the symbol width and to every
        /// offset after it.
        /// </summary>
        private int symbollengthadjustment;

        private int lengthadjustment;
        private bool excodevalid;

        private string excode;

        private bool currencyidvalid;

        private string currencyid;

        private bool timestampvalid;

        private long? timestamp;

        private bool symbolvalid;

        private string symbol;

        private bool instrumenttypevalid;

        private sbyte? instrumenttype;

        /// <summary>
        /// Initializes a new instance of the SymbolKeyDecoder class.
        /// </summary>
        public SymbolKeyDecoder()
        {
            this.generic = new GenericDataMessageDecoder();
        }

        /// <summary>
        /// Sets the data buffer for decoding.
        /// </summary>
        /// <param name="bytes">The data buffer.</param>
        /// <returns>The decoder.</returns>
        public SymbolKeyDecoder Set(byte[] bytes)
        {
            // Clear resets the generic decoder and the adjustment, so it must come before they are
            // set. Running it afterwards would wipe the new state.
            this.Clear();
            this.generic.Set(bytes);

            // This must follow generic.Set, because IsLongFormat is read from the buffer just
            // given to it. The value is LONG_SYMBOL_LENGTH_ADJUSTMENT for long format and 0
            // otherwise.
            this.symbollengthadjustment = this.generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;

            this.buffer = bytes;
            // LENGTH + LengthAdjustment gives the key's end. It equals LONG_LENGTH for long format
            // and LENGTH otherwise.
            this.lengthadjustment = this.symbollengthadjustment;

            return this;
        }

        /// <summary>
        /// Clears this decoder of any temporary data.
        /// </summary>
        /// <remarks>Decoding operations are less efficient unless <see cref="M:Clear()"/> is called between invocations of <see cref="M:Set(Byte[])"/>.</remarks>
        /// <returns>The decoder.</returns>
        public SymbolKeyDecoder Clear()
        {
            this.generic.Clear();

            this.symbollengthadjustment = 0;

            this.excodevalid = false;
            this.excode = null;

            this.currencyidvalid = false;
            this.currencyid = null;

            this.timestampvalid = false;
            this.timestamp = null;

            this.symbolvalid = false;
            this.symbol = null;

            this.instrumenttypevalid = false;
            this.instrumenttype = null;

            this.buffer = null;

            this.lengthadjustment = 0;

            return this;
        }
        
        /// <summary>
        /// This is 0 after Clear and until the next Set.
        /// </summary>
        internal int LengthAdjustment
        {
            get
            {
                return this.lengthadjustment;
            }
        }

        /// <summary>
        /// Gets the common fields of the message.
        /// </summary>
        /// <returns>
        /// The common fields of the message
        /// </returns>
        public GenericDataMessageDecoder Generic
        {
            get
            {
                return this.generic;
            }
        }

        /// <summary>
        /// Gets the exchange of the symbol info.
        /// </summary>
        /// <returns>
        /// Returns the exchange.
        /// </returns>
        public string Excode
        {
            get
            {
                if (!this.excodevalid)
                {
                    this.excode = MelletiaWireformat.String(this.buffer, EXCODE_OFFSET, MelletiaWireformat.EXCODE_LENGTH);
                    this.excodevalid = true;
                }

                return this.excode;
            }
        }

        /// <summary>
        /// Gets the currency of quote.
        /// </summary>
        /// <returns>
        /// Returns the currency of quote
        /// </returns>
        public string CurrencyId
        {
            get
            {
                if (!this.currencyidvalid)
                {
                    this.currencyid = MelletiaWireformat.String(this.buffer, CURRENCY_OFFSET, MelletiaWireformat.CURRENCY_LENGTH);
                    this.currencyidvalid = true;
                }

                return this.currencyid;
            }
        }

        /// <summary>
        /// Gets the timestamp of the quote
        /// </summary>
        /// <returns>Returns the timestamp</returns>
        public long? Timestamp
        {
            get
            {
                if (!this.timestampvalid)
                {
                    this.timestamp = MelletiaWireformat.Long(this.buffer, TIMESTAMP_OFFSET);
                    this.timestampvalid = true;
                }

                return this.timestamp;
            }
        }

        /// <summary>
        /// Gets the symbol of the symbol info.
        /// </summary>
        /// <returns>
        /// Returns the symbol.
        /// </returns>
        public string Symbol
        {
            get
            {
                if (!this.symbolvalid)
                {
                    // The symbol is the only field whose width varies. With an adjustment of A it
                    // spans SYMBOL_LENGTH + A bytes, and fields before it keep fixed offsets.
                    this.symbol = MelletiaWireformat.String(this.buffer, SYMBOL_OFFSET, MelletiaWireformat.SYMBOL_LENGTH + this.symbollengthadjustment);
                    this.symbolvalid = true;
                }

                return this.symbol;
            }
        }

        /// <summary>
        /// Gets the instrument type of the symbol info
        /// </summary>
        /// <returns>Returns the instrument type</returns>
        public sbyte? InstrumentType
        {
            get
            {
                if (!this.instrumenttypevalid)
                {
                    // The instrument type follows the symbol, so its offset shifts by the same
                    // adjustment as the symbol's width.
                    this.instrumenttype = MelletiaWireformat.SByteOrNull(this.buffer, INSTRUMENTTYPE_OFFSET + this.symbollengthadjustment);
                    this.instrumenttypevalid = true;
                }

                return this.instrumenttype;
            }
        }
    }
}
