// -----------------------------------------------------------------------
// <summary>Provides access to symbol status.</summary>
// -----------------------------------------------------------------------

namespace SelmeRen.Streamer.Melletia
{
    /// <summary>
    /// Decodes a symbol status message from a raw byte buffer. Each field is read at most once per
    /// Set and then cached behind its own valid flag.
    /// </summary>
    internal class SymbolStatusDecoder
    {
        /// <summary>
        /// Field offsets run from buffer start. The symbol starts at 1, so byte 0 is never read
        /// here. Each later offset is the previous offset plus the previous field's width.
        /// </summary>
        public static readonly int SYMBOL_OFFSET = 1;

        /// <summary>
        /// This is a chained layout: widening or narrowing any field shifts every later offset and
        /// LENGTH with it.
        /// </summary>
        public static readonly int HALTSTATUS_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.LONG_SYMBOL_LENGTH;

        public static readonly int HALTINDICATOR_OFFSET = HALTSTATUS_OFFSET + 1;

        public static readonly int REGSHOSTATUS_OFFSET = HALTINDICATOR_OFFSET + 1;

        public static readonly int CLOSINGCALCULATEDPRICE_OFFSET = REGSHOSTATUS_OFFSET + 1;

        public static readonly int EFFECTIVE_TIME_OFFSET = CLOSINGCALCULATEDPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int OPENING_TIME_OFFSET = EFFECTIVE_TIME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int NOTE_OFFSET = OPENING_TIME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        /// <summary>
        /// Total size of the layout, ending after the note field.
        /// </summary>
        public static readonly int LENGTH = NOTE_OFFSET + MelletiaWireformat.NOTE_LENGTH;

        public const byte MSG_TYPE = 101;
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
                // Validity is tracked by the flag, not by null, so a null decoded value is also
                // cached and not decoded again until Clear or Set.
                if (!this.symbolvalid)
                {
                    this.symbol = MelletiaWireformat.String(this.buffer, SYMBOL_OFFSET, MelletiaWireformat.LONG_SYMBOL_LENGTH);
                    this.symbolvalid = true;
                }

                return this.symbol;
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
        /// Gets the calculated closing price of the symbol info
        /// </summary>
        /// <returns>Returns the calculated closing price</returns>
        public double? CalculatedClosingPrice
        {
            get
            {
                if (!this.calculatedclosingpricevalid)
                {
                    this.calculatedclosingprice = MelletiaWireformat.Price.Double(this.buffer, CLOSINGCALCULATEDPRICE_OFFSET);
                    this.calculatedclosingpricevalid = true;
                }

                return this.calculatedclosingprice;
            }
        }

        /// <summary>
        /// Gets the effective time of the symbol info
        /// </summary>
        /// <returns>Returns the effective time</returns>
        public long? EffectiveTime
        {
            get
            {
                if (!this.effectivetimevalid)
                {
                    this.effectivetime = MelletiaWireformat.Long(this.buffer, EFFECTIVE_TIME_OFFSET);
                    this.effectivetimevalid = true;
                }

                return this.effectivetime;
            }
        }

        /// <summary>
        /// Gets the opening time of the symbol info
        /// </summary>
        /// <returns>Returns the opening time</returns>
        public long? OpeningTime
        {
            get
            {
                if (!this.openingtimevalid)
                {
                    this.openingtime = MelletiaWireformat.Long(this.buffer, OPENING_TIME_OFFSET);
                    this.openingtimevalid = true;
                }

                return this.openingtime;
            }
        }

        /// <summary>
        /// Gets the note of the symbol info
        /// </summary>
        /// <returns>Returns the note</returns>
        public string Note
        {
            get
            {
                if (!this.notevalid)
                {
                    this.note = MelletiaWireformat.String(this.buffer, NOTE_OFFSET, MelletiaWireformat.NOTE_LENGTH);
                    this.notevalid = true;
                }

                return this.note;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the SymbolStatusDecoder class.
        /// </summary>
        public SymbolStatusDecoder()
        {
            this.generic = new GenericDataMessageDecoder();
        }



        /// <summary>
        /// Sets the data buffer for decoding.
        /// </summary>
        /// <param name="buffer">The data buffer.</param>
        /// <returns>The decoder.</returns>
        public SymbolStatusDecoder Set(byte[] buffer)
        {
            // Clear must run before the buffer is stored. Clear nulls the buffer and drops values
            // cached from the previous message, which would otherwise be returned for the new one.
            this.Clear();
            // The common-field decoder reads the same buffer as this decoder.
            this.generic.Set(buffer);
            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Clears this decoder of any temporary data.
        /// </summary>
        /// <remarks>Decoding operations are less efficient unless <see cref="M:Clear()"/> is called between invocations of <see cref="M:Set(Byte[])"/>.</remarks>
        /// <returns>The decoder.</returns>
        public SymbolStatusDecoder Clear()
        {
            // Resets every cached field so the getters decode again. The buffer is left null, so
            // reading a property after Clear but before Set hands a null buffer to the wire-format
            // readers.
            this.generic.Clear();

            this.symbolvalid = false;
            this.symbol = null;

            this.haltstatusvalid = false;
            this.haltstatus = null;

            this.haltindicatorvalid = false;
            this.haltindicator = null;

            this.regshostatusvalid = false;
            this.regshostatus = null;

            this.calculatedclosingpricevalid = false;
            this.calculatedclosingprice = null;

            this.effectivetimevalid = false;
            this.effectivetime = null;

            this.openingtimevalid = false;
            this.openingtime = null;

            this.notevalid = false;
            this.note = null;

            this.buffer = null;

            return this;
        }
        #region Private Fields
        /// <summary>
        /// One generic decoder lives as long as this instance and is reused across every Set.
        /// </summary>
        private readonly GenericDataMessageDecoder generic;

        private byte[] buffer;

        private bool symbolvalid;

        private string symbol;

        private bool haltstatusvalid;

        private sbyte? haltstatus;

        private bool haltindicatorvalid;

        private sbyte? haltindicator;

        private bool regshostatusvalid;

        private char? regshostatus;

        private bool calculatedclosingpricevalid;

        private double? calculatedclosingprice;

        private bool effectivetimevalid;

        private long? effectivetime;

        private bool openingtimevalid;

        private long? openingtime;

        private bool notevalid;

        private string note;
        #endregion
    }
}
