// -----------------------------------------------------------------------
// <summary>Provides access to quote data.</summary>
// -----------------------------------------------------------------------

namespace SelmeRen.Streamer.Melletia
{
    /// <summary>
    /// Decodes one quote message lazily. Each field is read from the buffer on first access and
    /// cached until the next Set or Clear, so one instance can be reused for many messages.
    /// </summary>
    internal class QuoteDecoder
    {
        /// <summary>
        /// Offsets chain: each field starts where the previous one ends, beginning right after the
        /// symbol key. Changing one width shifts every later offset and LENGTH. These offsets fit
        /// the short symbol key; offsetadjustment is added when a field is read.
        /// </summary>
        public static readonly int BIDPRICE_OFFSET = SymbolKeyDecoder.LENGTH;

        public static readonly int BIDSIZE_OFFSET = BIDPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int BIDEXCODE_OFFSET = BIDSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;

        public static readonly int ASKPRICE_OFFSET = BIDEXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;

        public static readonly int ASKSIZE_OFFSET = ASKPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int ASKEXCODE_OFFSET = ASKSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;

        public static readonly int INDICATOR_OFFSET = ASKEXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;

        /// <summary>
        /// Indicator and tick indicator are one byte each, so shares per size unit starts at
        /// INDICATOR_OFFSET + 2.
        /// </summary>
        public static readonly int TICKINDICATOR_OFFSET = INDICATOR_OFFSET + 1;

        public static readonly int SHARESPERSIZEUNIT_OFFSET = TICKINDICATOR_OFFSET + 1;

        /// <summary>
        /// The four fields from bid condition on are one byte each, so LENGTH = BIDCONDITION_OFFSET
        /// + 4. In this layout the ask size type comes before the bid size type.
        /// </summary>
        public static readonly int BIDCONDITION_OFFSET = SHARESPERSIZEUNIT_OFFSET + MelletiaWireformat.INT_LENGTH;

        public static readonly int ASKCONDITION_OFFSET = BIDCONDITION_OFFSET + 1;

        public static readonly int ASKSIZETYPE_OFFSET = ASKCONDITION_OFFSET + 1;

        public static readonly int BIDSIZETYPE_OFFSET = ASKSIZETYPE_OFFSET + 1;

        public static readonly int LENGTH = BIDSIZETYPE_OFFSET + 1;

        /// <summary>
        /// Length of a message whose symbol key is the long form: LENGTH plus the wire format's
        /// long-symbol adjustment.
        /// </summary>
        public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

        public const byte MSG_TYPE = 19;
        #region Properties

        /// <summary>
        /// Gets the decoder for the quote's symbol key.
        /// </summary>
        /// <returns>
        /// The decoder for the quote's symbol key.
        /// </returns>
        public SymbolKeyDecoder SymbolKey
        {
            get
            {
                return this.symbolkey;
            }
        }

        /// <summary>
        /// Gets the bid price of the quote.
        /// </summary>
        /// <returns>
        /// Returns the bid price of the quote.
        /// </returns>
        public double? BidPrice
        {
            get
            {
                // A separate valid flag is needed because null is itself a decoded result (the
                // field held its null marker). A null cache therefore cannot mean "not yet read".
                if (!this.bidpricevalid)
                {
                    this.bidprice = MelletiaWireformat.Price.Double(this.buffer, BIDPRICE_OFFSET + this.offsetadjustment);
                    this.bidpricevalid = true;
                }

                return this.bidprice;
            }
        }

        /// <summary>
        /// Gets the bid size of the quote.
        /// </summary>
        /// <returns>
        /// Returns the bid size of the quote.
        /// </returns>
        public double? BidSize
        {
            get
            {
                if (!this.bidsizevalid)
                {
                    // The size's type byte sits near the end of the message, not beside the size,
                    // and its offset takes the same adjustment.
                    this.bidsize = MelletiaWireformat.QMDecimal.Double(this.buffer, BIDSIZE_OFFSET + this.offsetadjustment, BIDSIZETYPE_OFFSET + this.offsetadjustment);
                    this.bidsizevalid = true;
                }

                return this.bidsize;
            }
        }

        /// <summary>
        /// Gets the bid exchange of the quote.
        /// </summary>
        /// <returns>
        /// Returns the bid exchange of the quote.
        /// </returns>
        public string BidExcode
        {
            get
            {
                if (!this.bidexcodevalid)
                {
                    // The exchange code spans exactly EXCODE_LENGTH bytes. It comes back null when
                    // its first byte is the null marker.
                    this.bidexcode = MelletiaWireformat.String(this.buffer, BIDEXCODE_OFFSET + this.offsetadjustment, MelletiaWireformat.EXCODE_LENGTH);
                    this.bidexcodevalid = true;
                }

                return this.bidexcode;
            }
        }

        /// <summary>
        /// Gets the ask price of the quote.
        /// </summary>
        /// <returns>
        /// Returns the ask price of the quote.
        /// </returns>
        public double? AskPrice
        {
            get
            {
                if (!this.askpricevalid)
                {
                    this.askprice = MelletiaWireformat.Price.Double(this.buffer, ASKPRICE_OFFSET + this.offsetadjustment);
                    this.askpricevalid = true;
                }

                return this.askprice;
            }
        }

        /// <summary>
        /// Gets the ask size of the quote.
        /// </summary>
        /// <returns>
        /// Returns the ask size of the quote.
        /// </returns>
        public double? AskSize
        {
            get
            {
                if (!this.asksizevalid)
                {
                    this.asksize = MelletiaWireformat.QMDecimal.Double(this.buffer, ASKSIZE_OFFSET + this.offsetadjustment, ASKSIZETYPE_OFFSET + this.offsetadjustment);
                    this.asksizevalid = true;
                }

                return this.asksize;
            }
        }

        /// <summary>
        /// Gets the ask exchange of the quote.
        /// </summary>
        /// <returns>
        /// Returns the ask exchange of the quote.
        /// </returns>
        public string AskExcode
        {
            get
            {
                if (!this.askexcodevalid)
                {
                    this.askexcode = MelletiaWireformat.String(this.buffer, ASKEXCODE_OFFSET + this.offsetadjustment, MelletiaWireformat.EXCODE_LENGTH);
                    this.askexcodevalid = true;
                }

                return this.askexcode;
            }
        }

        /// <summary>
        /// Gets the quote's indicator.
        /// </summary>
        /// <returns>quote's indicator </returns>
        public char? Indicator
        {
            get
            {
                if (!this.indicatorvalid)
                {
                    this.indicator = MelletiaWireformat.Char(this.buffer, INDICATOR_OFFSET + this.offsetadjustment);
                    this.indicatorvalid = true;
                }

                return this.indicator;
            }
        }

        /// <summary>
        /// Gets the quote's tick indicator.
        /// </summary>
        /// <returns>quote's tick indicator </returns>
        public char? TickIndicator
        {
            get
            {
                if (!this.tickindicatorvalid)
                {
                    this.tickindicator = MelletiaWireformat.Char(this.buffer, TICKINDICATOR_OFFSET + this.offsetadjustment);
                    this.tickindicatorvalid = true;
                }

                return this.tickindicator;
            }
        }

        /// <summary>
        /// Gets the quote's shares per size unit.
        /// </summary>
        /// <returns>quote's shares per size unit</returns>
        public int? SharesPerSizeUnit
        {
            get
            {
                if (!this.sharespersizeunitvalid)
                {
                    this.sharespersizeunit = MelletiaWireformat.Int(this.buffer, SHARESPERSIZEUNIT_OFFSET + this.offsetadjustment);
                    this.sharespersizeunitvalid = true;
                }

                return this.sharespersizeunit;
            }
        }

        /// <summary>
        /// Gets the quote's bid Condition.
        /// </summary>
        /// <returns>quote's bid condition</returns>
        public char? BidCondition
        {
            get
            {
                if (!this.bidconditionvalid)
                {
                    this.bidcondition = MelletiaWireformat.Char(this.buffer, BIDCONDITION_OFFSET + this.offsetadjustment);
                    this.bidconditionvalid = true;
                }

                return this.bidcondition;
            }
        }

        /// <summary>
        /// Gets the quote's ask condition.
        /// </summary>
        /// <returns>quote's ask condition</returns>
        public char? AskCondition
        {
            get
            {
                if (!this.askconditionvalid)
                {
                    this.askcondition = MelletiaWireformat.Char(this.buffer, ASKCONDITION_OFFSET + this.offsetadjustment);
                    this.askconditionvalid = true;
                }

                return this.askcondition;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the QuoteDecoder class.
        /// </summary>
        public QuoteDecoder()
        {
            this.symbolkey = new SymbolKeyDecoder();
        }



        /// <summary>
        /// Sets the data buffer for decoding.
        /// </summary>
        /// <param name="bytes">The data buffer.</param>
        /// <returns>The decoder.</returns>
        public QuoteDecoder Set(byte[] bytes)
        {
            // Clearing first drops values cached from the previous buffer. Without it, getters
            // already read would keep returning the old message's fields.
            this.Clear();
            this.symbolkey.Set(bytes);
            // This must follow symbolkey.Set, since LengthAdjustment comes from the symbol key
            // just read. Every field offset adds it.
            this.offsetadjustment = this.symbolkey.LengthAdjustment;
            // The array is kept by reference and read lazily. Changes made to it before a field's
            // first access show up in that field.
            this.buffer = bytes;

            return this;
        }

        /// <summary>
        /// Clears this decoder of any temporary data.
        /// </summary>
        /// <remarks>Decoding operations are less efficient unless <see cref="M:Clear()"/> is called between invocations of <see cref="M:Set(Byte[])"/>.</remarks>
        /// <returns>The decoder.</returns>
        public QuoteDecoder Clear()
        {
            this.symbolkey.Clear();
            this.offsetadjustment = 0;

            this.bidpricevalid = false;
            this.bidprice = null;

            this.bidsizevalid = false;
            this.bidsize = null;

            this.bidexcodevalid = false;
            this.bidexcode = null;

            this.askpricevalid = false;
            this.askprice = null;

            this.asksizevalid = false;
            this.asksize = null;

            this.askexcodevalid = false;
            this.askexcode = null;

            this.indicatorvalid = false;
            this.indicator = null;

            this.tickindicatorvalid = false;
            this.tickindicator = null;

            this.sharespersizeunitvalid = false;
            this.sharespersizeunit = null;
            this.bidconditionvalid = false;
            this.bidcondition = null;
            this.askconditionvalid = false;
            this.askcondition = null;

            // With the buffer null, the field getters need a Set before they are used again.
            this.buffer = null;

            return this;
        }
        #region Private Fields
        private readonly SymbolKeyDecoder symbolkey;

        private byte[] buffer;

        private int offsetadjustment;

        private bool bidpricevalid;

        private double? bidprice;

        private bool bidsizevalid;

        private double? bidsize;

        private bool bidexcodevalid;

        private string bidexcode;

        private bool askpricevalid;

        private double? askprice;

        private bool asksizevalid;

        private double? asksize;

        private bool askexcodevalid;

        private string askexcode;

        private bool indicatorvalid;

        private char? indicator;

        private bool tickindicatorvalid;

        private char? tickindicator;

        private bool sharespersizeunitvalid;

        public int? sharespersizeunit;

        private bool bidconditionvalid;

        private char? bidcondition;

        private bool askconditionvalid;

        private char? askcondition;
        
        #endregion
    }
}
