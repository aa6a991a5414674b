// -----------------------------------------------------------------------
// <summary>Provides access to symbol info data.</summary>
// -----------------------------------------------------------------------

namespace SelmeRen.Streamer.Melletia
{
    /// <summary>
    /// Decodes a symbol info record from a raw byte array at fixed offsets. Each field is read
    /// lazily on first access.
    /// </summary>
    internal class SymbolInfoDecoder
    {
        /// <summary>
        /// Fields start at offset 1; this class never reads byte 0.
        /// </summary>
        public static readonly int SYMBOL_OFFSET = 1;

        /// <summary>
        /// Each offset is the previous offset plus the previous field's width. Resizing or
        /// reordering any field moves every later offset.
        /// </summary>
        public static readonly int EXCODE_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.LONG_SYMBOL_LENGTH;

        public static readonly int INSTRUMENTTYPE_OFFSET = EXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;

        /// <summary>
        /// The instrument type slot is two bytes wide in this layout, although InstrumentType reads
        /// only the single byte at its start.
        /// </summary>
        public static readonly int CURRENCY_OFFSET = INSTRUMENTTYPE_OFFSET + 2;

        public static readonly int HALTSTATUS_OFFSET = CURRENCY_OFFSET + MelletiaWireformat.CURRENCY_LENGTH;

        public static readonly int HALTINDICATOR_OFFSET = HALTSTATUS_OFFSET + 1;

        public static readonly int REGSHOSTATUS_OFFSET = HALTINDICATOR_OFFSET + 1;

        public static readonly int PQE_OFFSET = REGSHOSTATUS_OFFSET + 1;

        public static readonly int CAVEATEMPTOR_OFFSET = PQE_OFFSET + 1;

        public static readonly int BOARDLOTSIZE_OFFSET = CAVEATEMPTOR_OFFSET + 1;

        /// <summary>
        /// Total record size: the end of the board lot size field. The symbol here always takes
        /// LONG_SYMBOL_LENGTH bytes, so this layout does not vary with message format.
        /// </summary>
        public static readonly int LENGTH = BOARDLOTSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;

        public const byte MSG_TYPE = 100;
        #region Properties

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
        /// Gets the symbol of the symbol info.
        /// </summary>
        /// <returns>
        /// Returns the symbol.
        /// </returns>
        public string Symbol
        {
            get
            {
                // A separate valid flag is needed because a decoded value may itself be null, so
                // null cannot stand for "not yet decoded". The value is read once and cached until
                // Clear or Set.
                if (!this.symbolvalid)
                {
                    this.symbol = MelletiaWireformat.String(this.buffer, SYMBOL_OFFSET, MelletiaWireformat.LONG_SYMBOL_LENGTH);
                    this.symbolvalid = true;
                }

                return this.symbol;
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
        /// Gets the instrument type of the symbol info
        /// </summary>
        /// <returns>Returns the instrument type</returns>
        public sbyte? InstrumentType
        {
            get
            {
                if (!this.instrumenttypevalid)
                {
                    this.instrumenttype = MelletiaWireformat.SByteOrNull(this.buffer, INSTRUMENTTYPE_OFFSET);
                    this.instrumenttypevalid = true;
                }

                return this.instrumenttype;
            }
        }

        /// <summary>
        /// Gets the currency of the symbol info.
        /// </summary>
        /// <returns>
        /// Returns the currency.
        /// </returns>
        public string Currency
        {
            get
            {
                if (!this.currencyvalid)
                {
                    this.currency = MelletiaWireformat.String(this.buffer, CURRENCY_OFFSET, MelletiaWireformat.CURRENCY_LENGTH);
                    this.currencyvalid = true;
                }

                return this.currency;
            }
        }
        
        /// <summary>
        /// Gets the halt status of the symbol info
        /// </summary>
        /// <returns>Returns the halt status</returns>
        public sbyte? HaltStatus
        {
            get
            {
                if (!this.haltstatusvalid)
                {
                    this.haltstatus = MelletiaWireformat.SByteNoNull(this.buffer, HALTSTATUS_OFFSET);
                    this.haltstatusvalid = true;
                }

                return this.haltstatus;
            }
        }

        /// <summary>
        /// Gets the halt indicator of the symbol info
        /// </summary>
        /// <returns>Returns the halt indicator</returns>
        public sbyte? HaltIndicator
        {
            get
            {
                if (!this.haltindicatorvalid)
                {
                    this.haltindicator = MelletiaWireformat.SByteNoNull(this.buffer, HALTINDICATOR_OFFSET);
                    this.haltindicatorvalid = true;
                }

                return this.haltindicator;
            }
        }

        /// <summary>
        /// Gets the Regsho status of the symbol info
        /// </summary>
        /// <returns>Returns the Regsho status</returns>
        public char? RegShoStatus
        {
            get
            {
                if (!this.regshostatusvalid)
                {
                    this.regshostatus = MelletiaWireformat.Char(this.buffer, REGSHOSTATUS_OFFSET);
                    this.regshostatusvalid = true;
                }

                return this.regshostatus;
            }
        }

        /// <summary>
        /// Gets the PQE of the symbol info
        /// </summary>
        /// <returns>Returns the PQE</returns>
        public bool? Pqe
        {
            get
            {
                if (!this.pqevalid)
                {
                    // The byte is reinterpreted as signed, so only 1 to 127 give true. For
                    // example, 0x01 reads as 1 and gives true, while 0xFF reads as -1 and gives
                    // false, as does 0.
                    this.pqe = (sbyte)this.buffer[PQE_OFFSET] > 0;
                    this.pqevalid = true;
                }

                return this.pqe;
            }
        }

        /// <summary>
        /// Gets the Caveat Emptor flag of the symbol info
        /// </summary>
        /// <returns>Returns the Caveat Emptor flag</returns>
        public bool? CaveatEmptor
        {
            get
            {
                if (!this.caveatemptorvalid)
                {
                    this.caveatemptor = (sbyte)this.buffer[CAVEATEMPTOR_OFFSET] > 0;
                    this.caveatemptorvalid = true;
                }

                return this.caveatemptor;
            }
        }

        /// <summary>
        /// Gets the board lot size of the symbol info
        /// </summary>
        /// <returns>Returns the board lot size</returns>
        public int? BoardLotSize
        {
            get
            {
                if (!this.boardlotsizevalid)
                {
                    this.boardlotsize = MelletiaWireformat.Int(this.buffer, BOARDLOTSIZE_OFFSET);
                    this.boardlotsizevalid = true;
                }

                return this.boardlotsize;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the SymbolInfoDecoder class.
        /// </summary>
        public SymbolInfoDecoder()
        {
            this.generic = new GenericDataMessageDecoder();
        }



        /// <summary>
        /// Sets the data buffer for decoding.
        /// </summary>
        /// <param name="buffer">The data buffer.</param>
        /// <returns>The decoder.</returns>
        public SymbolInfoDecoder Set(byte[] buffer)
        {
            // Clear must run first so no cached value decoded from the previous buffer survives
            // into the new one.
            this.Clear();
            this.generic.Set(buffer);
            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Clears this decoder of any temporary data.
        /// </summary>
        /// <remarks>Decoding operations are less efficient unless <see cref="M:Clear()"/> is called between invocations of <see cref="M:Set(Byte[])"/>.</remarks>
        /// <returns>The decoder.</returns>
        public SymbolInfoDecoder Clear()
        {
            // Clear also drops the buffer. Getters must not be used again until Set supplies a new
            // one.
            this.generic.Clear();

            this.symbolvalid = false;
            this.symbol = null;

            this.excodevalid = false;
            this.excode = null;

            this.instrumenttypevalid = false;
            this.instrumenttype = null;

            this.currencyvalid = false;
            this.currency = null;

            this.haltstatusvalid = false;
            this.haltstatus = null;

            this.haltindicatorvalid = false;
            this.haltindicator = null;

            this.regshostatusvalid = false;
            this.regshostatus = null;

            this.pqevalid = false;
            // The valid flag alone decides whether a getter rereads, so this reset value is never
            // returned.
            this.pqe = false;

            this.caveatemptorvalid = false;
            this.caveatemptor = false;

            this.boardlotsizevalid = false;
            this.boardlotsize = null;

            // Releases the reference to the caller's array.
            this.buffer = null;

            return this;
        }
        #region Private Fields
        /// <summary>
        /// One generic decoder is reused across Set calls and is reset along with this decoder.
        /// </summary>
        private readonly GenericDataMessageDecoder generic;

        private byte[] buffer;

        private bool symbolvalid;

        private string symbol;

        private bool excodevalid;

        private string excode;

        private bool instrumenttypevalid;

        private sbyte? instrumenttype;

        private bool currencyvalid;

        private string currency;
        
        private bool haltstatusvalid;

        private sbyte? haltstatus;

        private bool haltindicatorvalid;

        private sbyte? haltindicator;

        private bool regshostatusvalid;

        private char? regshostatus;

        private bool pqevalid;

        private bool? pqe;

        private bool caveatemptorvalid;

        private bool? caveatemptor;

        private bool boardlotsizevalid;

        private int? boardlotsize;
        #endregion
    }
}
