/*
 * Decodes one trade record straight from a caller-supplied byte array, reading each field only
 * when its property is first requested. Set hands the array to the embedded symbol key decoder,
 * then takes that decoder's LengthAdjustment and adds it to every fixed offset, so the same layout
 * serves both short and long symbol keys. Most getters store the decoded value with a valid flag,
 * so repeated reads within one tick do not decode again. Clear, which Set calls first, wipes that
 * state so each new tick starts fresh.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    /// <summary>
    /// Zero-copy per tick. Caches per field.
    /// </summary>
    internal class TradeDecoder
    {
        public const Byte MSG_TYPE = 24;

        /// <summary>
        /// Offsets are chained, so each field starts where the previous one ends, beginning right
        /// after the symbol key. For example, INDICATOR_OFFSET is SIZE_OFFSET plus INT_LENGTH, and
        /// TICKINDICATOR_OFFSET is one byte later because the indicator is a single byte. Resizing
        /// or reordering one field shifts every later field. These values assume the base symbol
        /// key length, and each getter adds offsetadjustment to them.
        /// </summary>
        public static readonly int PRICE_OFFSET                       = SymbolKeyDecoder.LENGTH;
        public static readonly int SIZE_OFFSET                        = PRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        public static readonly int INDICATOR_OFFSET                   = SIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly int TICKINDICATOR_OFFSET               = INDICATOR_OFFSET + 1;
        public static readonly int VOLUME_OFFSET                      = TICKINDICATOR_OFFSET + 1;
        public static readonly int SEQUENCENUMBER_OFFSET              = VOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly int FLAGS_OFFSET                       = SEQUENCENUMBER_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly int BUYERID_OFFSET                     = FLAGS_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly int SELLERID_OFFSET                    = BUYERID_OFFSET + MelletiaWireformat.MMID_LENGTH;
        public static readonly int UNUSED_OFFSET                      = SELLERID_OFFSET + MelletiaWireformat.MMID_LENGTH;
        public static readonly int RANGEINDICATOR_OFFSET              = UNUSED_OFFSET + 1;
        public static readonly int MATCHID_OFFSET                     = RANGEINDICATOR_OFFSET + 1;
        public static readonly int VWAP_OFFSET                        = MATCHID_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly int CONDITIONS_OFFSET                  = VWAP_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        /// <summary>
        /// The size-type and volume-type bytes sit after the conditions block, away from the size
        /// and volume values they qualify, so Size and AccumulatedVolume each read two separate
        /// offsets.
        /// </summary>
        public static readonly int SIZETYPE_OFFSET                    = CONDITIONS_OFFSET + MelletiaWireformat.CONDITIONS_LENGTH;
        public static readonly int VOLUMETYPE_OFFSET                  = SIZETYPE_OFFSET + 1; 
        public static readonly int ORDEREXECUTIONS_OFFSET             = VOLUMETYPE_OFFSET + 1;
        /// <summary>
        /// The total record length is one byte past the start of the order-executions byte.
        /// </summary>
        public static readonly int LENGTH                             = ORDEREXECUTIONS_OFFSET + 1;

        /// <summary>
        /// The record length when the symbol key uses the longer layout, which is LENGTH plus
        /// LONG_SYMBOL_LENGTH_ADJUSTMENT.
        /// </summary>
        public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

        private readonly SymbolKeyDecoder symbolkey;

        private Byte[] buffer;
        /// <summary>
        /// Copied from the symbol key on Set and added to every field offset, so all fields after a
        /// longer symbol shift by the same amount. It is zero after Clear.
        /// </summary>
        private int    offsetadjustment;

        /// <summary>
        /// Each field pairs a valid flag with a nullable value. The flag is needed because a
        /// decoded value can itself be null (OrderExecutions yields null for the unknown marker),
        /// so null alone cannot mean "not yet decoded".
        /// </summary>
        private Boolean  pricevalid;
        private Double? price;

        private Boolean  sizevalid;
        private Double? size;

        private Boolean  indicatorvalid;
        private Char? indicator;

        private Boolean  tickvalid;
        private Char? tick;

        private Boolean  accumulatedvolumevalid;
        private Double? accumulatedvolume;

        private Boolean  sequencenumbervalid;
        private Int32? sequencenumber;

        private Boolean  flagsvalid;
        private Int32? flags;

        private Boolean buyeridvalid;
        private String  buyerid;

        private Boolean selleridvalid;
        private String  sellerid;

        private Boolean  rangeindicatorvalid;
        private Char? rangeindicator;

        private Boolean  matchidvalid;
        private Int64? matchid;

        private Boolean  vwapvalid;
        private Double? vwap;

        private Boolean  orderexecutionsvalid;
        private Int32? orderexecutions;

        public TradeDecoder()
        {
            symbolkey = new SymbolKeyDecoder();
        }

        /// <summary>
        /// Clear runs first so that no value cached from the previous tick survives. symbolkey.Set
        /// must run before LengthAdjustment is read. The array reference is kept rather than
        /// copied, and values already cached are not re-read if the caller changes the bytes, until
        /// Set is called again.
        /// </summary>
        public TradeDecoder Set(Byte[] buffer)
        {
            this.Clear();
            symbolkey.Set(buffer);
            offsetadjustment = symbolkey.LengthAdjustment;
            this.buffer = buffer;
            return this;
        }

        /// <summary>
        /// Resets every cached field and drops the buffer. After this call, properties must not be
        /// read until Set has been called, because the getters index into the buffer, and
        /// OrderExecutions dereferences it directly.
        /// </summary>
        public TradeDecoder Clear()
        {
            symbolkey.Clear();
            offsetadjustment = 0;

            pricevalid = false;
            price = null;

            sizevalid = false;
            size = null;

            indicatorvalid = false;
            indicator = null;

            tickvalid = false;
            tick = null;

            accumulatedvolumevalid = false;
            accumulatedvolume = null;

            sequencenumbervalid = false;
            sequencenumber = null;

            flagsvalid = false;
            flags = null;

            buyeridvalid = false;
            buyerid = null;
 
            selleridvalid = false;
            sellerid = null;

            rangeindicatorvalid = false;
            rangeindicator = null;

            matchidvalid = false;
            matchid = null;

            vwapvalid = false;
            vwap = null;

            orderexecutionsvalid = false;
            orderexecutions = null;

            buffer = null;

            return this;
        }

        /*
         * Public
         */
        public SymbolKeyDecoder SymbolKey { get { return symbolkey; } }

        public Double? Price
        {
            get
            {
                if (!pricevalid)
                {
                    // The flag is set after decoding, so later reads return the stored value even
                    // when the decode produced null.
                    price = MelletiaWireformat.Price.Double(buffer, TradeDecoder.PRICE_OFFSET + offsetadjustment);
                    pricevalid = true;
                }

                return price;
            }
        }

        public Double? Size
        {
            get
            {
                if (!sizevalid)
                {
                    // The size is decoded from the value at SIZE_OFFSET together with the type
                    // byte at SIZETYPE_OFFSET, with both offsets shifted by the same adjustment.
                    size = MelletiaWireformat.QMDecimal.Double(buffer, 
                                         TradeDecoder.SIZE_OFFSET + offsetadjustment,
                                         TradeDecoder.SIZETYPE_OFFSET + offsetadjustment);
                    
                    sizevalid = true;
                }

                return size;
            }
        }

        public Char? Indicator
        {
            get
            {
                if (!indicatorvalid)
                {
                    indicator = MelletiaWireformat.Char(buffer, TradeDecoder.INDICATOR_OFFSET + offsetadjustment);
                    indicatorvalid = true;
                }

                return indicator;
            }
        }

        public Char? Tick
        {
            get
            {
                if (!tickvalid)
                {
                    tick = MelletiaWireformat.Char(buffer, TradeDecoder.TICKINDICATOR_OFFSET + offsetadjustment);
                    tickvalid = true;
                }

                return tick;
            }
        }

        public Double? AccumulatedVolume
        {
            get
            {
                if (!accumulatedvolumevalid)
                {
                    // The accumulated volume is decoded the same way as the size, but as a long
                    // decimal: the value is at VOLUME_OFFSET and its type byte is at
                    // VOLUMETYPE_OFFSET.
                    accumulatedvolume = MelletiaWireformat.QMLongDecimal.Double(buffer,
                                                      TradeDecoder.VOLUME_OFFSET + offsetadjustment,
                                                      TradeDecoder.VOLUMETYPE_OFFSET + offsetadjustment);

                    accumulatedvolumevalid = true;
                }

                return accumulatedvolume;
            }
        }

        public Int32? SequenceNumber
        {
            get
            {
                if (!sequencenumbervalid)
                {
                    sequencenumber = MelletiaWireformat.Int(buffer,
                                          TradeDecoder.SEQUENCENUMBER_OFFSET + offsetadjustment);

                    sequencenumbervalid = true;
                }

                return sequencenumber;
            }
        }

        public Int32? Flags
        {
            get
            {
                if (!flagsvalid)
                {
                    flags = MelletiaWireformat.Int(buffer, TradeDecoder.FLAGS_OFFSET + offsetadjustment);
                    flagsvalid = true;
                }

                return flags;
            }
        }
        
        public String BuyerId
        {
            get
            {
                if (!buyeridvalid)
                {
                    // Reads MMID_LENGTH bytes starting at BUYERID_OFFSET. buyeridvalid is never
                    // set to true here, so the string is decoded again on every read.
                    buyerid = MelletiaWireformat.String(buffer,
                                                    BUYERID_OFFSET + offsetadjustment,
                                                    MelletiaWireformat.MMID_LENGTH);
                }

                return buyerid;
            }
        }
        
        public String SellerId
        {
            get
            {
                if (!selleridvalid)
                {
                    // Reads MMID_LENGTH bytes immediately after the buyer id. selleridvalid is
                    // never set to true here, so the string is decoded on every read.
                    sellerid = MelletiaWireformat.String(buffer,
                                                     SELLERID_OFFSET + offsetadjustment,
                                                     MelletiaWireformat.MMID_LENGTH);
                }

                return sellerid;
            }
        }

        public Char? RangeIndicator
        {
            get
            {
                if (!rangeindicatorvalid)
                {
                    rangeindicator = MelletiaWireformat.Char(buffer, RANGEINDICATOR_OFFSET + offsetadjustment);
                    rangeindicatorvalid = true;
                }

                return rangeindicator;
            }
        }

        public Int64? MatchId
        {
            get
            {
                if (!matchidvalid)
                {
                    // The match id is a long that starts right after the single range-indicator
                    // byte.
                    matchid = MelletiaWireformat.Long(buffer, MATCHID_OFFSET + offsetadjustment);
                    matchidvalid = true;
                }

                return matchid;
            }
        }

        public Double? Vwap
        {
            get
            {
                if (!vwapvalid)
                {
                    // The VWAP uses the same price decoding as Price, but at VWAP_OFFSET, which
                    // follows the match id.
                    vwap = MelletiaWireformat.Price.Double(buffer, VWAP_OFFSET + offsetadjustment);
                    vwapvalid = true;
                }

                return vwap;
            }
        }

        public Int32? OrderExecutions
        {
            get 
            {
                if (!orderexecutionsvalid)
                {
                    // This byte is read straight from the buffer. The value 128 maps to null, and
                    // any other value is widened as unsigned, so 0xC8 gives 200. The results
                    // therefore range over 0 to 255, excluding 128.
                    Byte unsignedbyte = buffer[ORDEREXECUTIONS_OFFSET + offsetadjustment];
                    if (unsignedbyte == (Byte)128) // Unknown
                    {
                        orderexecutions = null;
                    }
                    else
                    {
                        orderexecutions = unsignedbyte;
                    }

                    orderexecutionsvalid = true;
                }

                return orderexecutions;
            }
        }

    }
}
