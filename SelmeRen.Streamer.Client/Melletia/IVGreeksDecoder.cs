/*
 * Decodes an option analytics message from a byte buffer into prices, implied volatilities and
 * Greeks. Each field is read only when its property is first asked for. Set must be called first:
 * it clears every cached value and hands the same buffer to a GenericDataMessageDecoder. That
 * decoder's long-format flag picks a width adjustment that lengthens the symbol and pushes every
 * later field back by the same amount. Each raw getter reads its field at a fixed offset plus that
 * adjustment and caches it behind a paired flag. Mark, IntrinsicValue, ExtrinsicValue, MarkChange
 * and MarkChangePercent are computed from other getters rather than read from the buffer, so they
 * build on one another's cached results.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    internal class IVGreeksDecoder
    {
        /// <summary>
        /// Message type code for this layout; nothing in this class compares it against the buffer.
        /// </summary>
        public const byte MSG_TYPE = 43;

        /// <summary>
        /// Decodes the common header from the same buffer; its IsLongFormat flag decides both
        /// adjustments below.
        /// </summary>
        private GenericDataMessageDecoder generic;

        private byte[] buffer;

        /// <summary>
        /// Extra symbol bytes for long-format messages and zero otherwise; it only widens the
        /// symbol read.
        /// </summary>
        private Int32 symbollengthadjustment;
        /// <summary>
        /// Added to every offset after the symbol. It equals the symbol adjustment because the
        /// symbol is the only field before them whose width changes.
        /// </summary>
        private Int32 offsetadjustment;

        /// <summary>
        /// Each value field below has a paired flag. False means the value has not yet been read
        /// from the current buffer, so the nullable value only means something once its flag is
        /// true.
        /// </summary>
        private bool symbolvalid;
        private string symbol;

        private bool lastCalculationValid;
        private long? lastCalculation;

        private bool bidImpliedVolatilityValid;
        private double? bidImpliedVolatility;

        private bool askImpliedVolatilityValid;
        private double? askImpliedVolatility;

        private bool impliedVolatilityValid;
        private double? impliedVolatility;

        private bool deltaValid;
        private double? delta;

        private bool gammaValid;
        private double? gamma;

        private bool vegaValid;
        private double? vega;

        private bool rhoValid;
        private double? rho;

        private bool thetaValid;
        private double? theta;

        private bool midImpliedVolatilityPrevCloseValid;
        private double? midImpliedVolatilityPrevClose;

        private bool bidPriceValid;
        private double? bidPrice;

        private bool askPriceValid;
        private double? askPrice;

        private bool isCallValid;
        private bool? isCall;

        private bool strikeValid;
        private double? strike;

        private bool underlyerPriceValid;
        private double? underlyerPrice;

        private bool markValid;
        private double? mark;

        private bool intrinsicValueValid;
        private double? intrinsicValue;

        private bool extrinsicValueValid;
        private double? extrinsicValue;

        private bool previousMarkValid;
        private double? previousMark;

        private bool markChangeValid;
        private double? markChange;

        private bool markChangePercentValid;
        private double? markChangePercent;

        public IVGreeksDecoder()
        {
            generic = new GenericDataMessageDecoder();
        }

        /// <summary>
        /// Binds a new message. Clear runs first so that no value cached from the previous buffer
        /// survives. The adjustment is taken only after generic.Set has parsed the header. The
        /// buffer is kept by reference, so later changes to it show up in fields not yet read.
        /// Returns this for chaining.
        /// </summary>
        public IVGreeksDecoder Set(byte[] buffer)
        {
            Clear();

            generic.Set(buffer);
            // Long-format messages carry a longer symbol, so the adjustment comes from the
            // wire-format constant; short ones use 0.
            symbollengthadjustment = generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;
            offsetadjustment = symbollengthadjustment;

            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Returns the decoder to an unbound state with a null buffer. Getters that read the buffer
        /// cannot work again until Set is called.
        /// </summary>
        public IVGreeksDecoder Clear()
        {
            generic.Clear();
            symbollengthadjustment = 0;
            offsetadjustment = 0;

            buffer = null;

            symbol = null;
            symbolvalid = false;

            lastCalculation = null;
            lastCalculationValid = false;

            bidImpliedVolatility = null;
            bidImpliedVolatilityValid = false;

            askImpliedVolatility = null;
            askImpliedVolatilityValid = false;

            impliedVolatility = null;
            impliedVolatilityValid = false;

            delta = null;
            deltaValid = false;

            gamma = null;
            gammaValid = false;

            vega = null;
            vegaValid = false;

            rho = null;
            rhoValid = false;

            theta = null;
            thetaValid = false;

            midImpliedVolatilityPrevClose = null;
            midImpliedVolatilityPrevCloseValid = false;

            bidPrice = null;
            bidPriceValid = false;

            askPrice = null;
            askPriceValid = false;

            isCall = null;
            isCallValid = false;

            strike = null;
            strikeValid = false;

            underlyerPrice = null;
            underlyerPriceValid = false;

            mark = null;
            markValid = false;

            intrinsicValue = null;
            intrinsicValueValid = false;

            extrinsicValue = null;
            extrinsicValueValid = false;

            previousMark = null;
            previousMarkValid = false;

            markChange = null;
            markChangeValid = false;

            markChangePercent = null;
            markChangePercentValid = false;

            return this;
        }

        public GenericDataMessageDecoder Generic
        {
            get
            {
                return generic;
            }
        }

        public string Symbol
        {
            get
            {
                if (!symbolvalid)
                {
                    // The symbol starts at a fixed offset just after byte 0; only its length grows
                    // in the long format, so no offsetadjustment is added here.
                    symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET, MelletiaWireformat.SYMBOL_LENGTH + symbollengthadjustment);
                    symbolvalid = true;
                }
                return symbol;
            }
        }

        public long? LastCalculation
        {
            get
            {
                if (!lastCalculationValid)
                {
                    // Read with the wire-format Long reader, unlike the neighbouring doubles,
                    // which go through BitConverter.
                    lastCalculation = MelletiaWireformat.Long(buffer, LASTCALCULATION_OFFSET + offsetadjustment);
                    lastCalculationValid = true;
                }
                return lastCalculation;
            }
        }

        public double? BidImpliedVolatility
        {
            get
            {
                if (!bidImpliedVolatilityValid)
                {
                    bidImpliedVolatility = System.BitConverter.ToDouble(buffer, (BIDIV_OFFSET + offsetadjustment));
                    bidImpliedVolatilityValid = true;
                }
                return bidImpliedVolatility;
            }
        }

        public double? AskImpliedVolatility
        {
            get
            {
                if (!askImpliedVolatilityValid)
                {
                    askImpliedVolatility = System.BitConverter.ToDouble(buffer, (ASKIV_OFFSET + offsetadjustment));
                    askImpliedVolatilityValid = true;
                }
                return askImpliedVolatility;
            }
        }

        public double? ImpliedVolatility
        {
            get
            {
                if (!impliedVolatilityValid)
                {
                    impliedVolatility = System.BitConverter.ToDouble(buffer, (MIDIV_OFFSET + offsetadjustment));
                    impliedVolatilityValid = true;
                }
                return impliedVolatility;
            }
        }

        public double? Delta
        {
            get
            {
                if (!deltaValid)
                {
                    delta = System.BitConverter.ToDouble(buffer, (DELTA_OFFSET + offsetadjustment));
                    deltaValid = true;
                }
                return delta;
            }
        }

        public double? Gamma
        {
            get
            {
                if (!gammaValid)
                {
                    gamma = System.BitConverter.ToDouble(buffer, (GAMMA_OFFSET + offsetadjustment));
                    gammaValid = true;
                }
                return gamma;
            }
        }

        public double? Vega
        {
            get
            {
                if (!vegaValid)
                {
                    vega = System.BitConverter.ToDouble(buffer, (VEGA_OFFSET + offsetadjustment));
                    vegaValid = true;
                }
                return vega;
            }
        }

        public double? Rho
        {
            get
            {
                if (!rhoValid)
                {
                    rho = System.BitConverter.ToDouble(buffer, (RHO_OFFSET + offsetadjustment));
                    rhoValid = true;
                }
                return rho;
            }
        }

        public double? Theta
        {
            get
            {
                if (!thetaValid)
                {
                    theta = System.BitConverter.ToDouble(buffer, (THETA_OFFSET + offsetadjustment));
                    thetaValid = true;
                }
                return theta;
            }
        }

        public double? MidImpliedVolatilityPrevClose
        {
            get
            {
                if (!midImpliedVolatilityPrevCloseValid)
                {
                    midImpliedVolatilityPrevClose = System.BitConverter.ToDouble(buffer, (MIDIVPREVCLOSE_OFFSET + offsetadjustment));
                    midImpliedVolatilityPrevCloseValid = true;
                }
                return midImpliedVolatilityPrevClose;
            }
        }

        public double? BidPrice
        {
            get
            {
                if (!bidPriceValid)
                {
                    bidPrice = System.BitConverter.ToDouble(buffer, (BIDPRICE_OFFSET + offsetadjustment));
                    bidPriceValid = true;
                }
                return bidPrice;
            }
        }

        public double? AskPrice
        {
            get
            {
                if (!askPriceValid)
                {
                    askPrice = System.BitConverter.ToDouble(buffer, (ASKPRICE_OFFSET + offsetadjustment));
                    askPriceValid = true;
                }
                return askPrice;
            }
        }

        public bool? IsCall
        {
            get
            {
                if (!isCallValid)
                {
                    // BitConverter.ToBoolean gives true for any nonzero byte, so only a zero byte
                    // yields false.
                    isCall = System.BitConverter.ToBoolean(buffer, (CALL_OFFSET + offsetadjustment));
                    isCallValid = true;
                }
                return isCall;
            }
        }

        public double? Strike
        {
            get
            {
                if (!strikeValid)
                {
                    strike = System.BitConverter.ToDouble(buffer, (STRIKE_OFFSET + offsetadjustment));
                    strikeValid = true;
                }
                return strike;
            }
        }

        public double? UnderlyerPrice
        {
            get
            {
                if (!underlyerPriceValid)
                {
                    underlyerPrice = System.BitConverter.ToDouble(buffer, (UNDERLYERPRICE_OFFSET + offsetadjustment));
                    underlyerPriceValid = true;
                }
                return underlyerPrice;
            }
        }

        public double? Mark
        {
            get
            {
                if (!markValid)
                {
                    // Averages only the sides that are nonzero. Bid 1.20 and ask 1.30 give 2.50 /
                    // 2 = 1.25, while bid 1.20 and ask 0 give 1.20 / 1 = 1.20. Both zero is
                    // handled first because the divisor would then be zero. The result is rounded
                    // to five decimals.
                    if (BidPrice == 0 && AskPrice == 0)
                        mark = 0;
                    else
                        mark = Math.Round((double)((BidPrice + AskPrice) / ((BidPrice != 0 ? 1 : 0) + (AskPrice != 0 ? 1 : 0))), 5);
                    markValid = true;
                }
                return mark;
            }
        }

        public double? IntrinsicValue
        {
            get
            {
                if (!intrinsicValueValid)
                {
                    double value;
                    // A call's value is underlyer minus strike; anything else is strike minus
                    // underlyer, floored at zero. With underlyer 105 and strike 100, a call gives
                    // 5 and a non-call gives max(-5, 0) = 0.
                    if (IsCall == true)
                        value = (double)(UnderlyerPrice - Strike);
                    else
                        value = (double)(Strike - UnderlyerPrice);
                    intrinsicValue = Math.Round(Math.Max(value, 0), 5);
                    intrinsicValueValid = true;
                }
                return intrinsicValue;
            }
        }

        public double? ExtrinsicValue
        {
            get
            {
                if (!extrinsicValueValid)
                {
                    // Not floored at zero, so the result is negative when Mark is below
                    // IntrinsicValue. For example, mark 4.80 with intrinsic 5 gives -0.2.
                    double value = (double)(Mark - IntrinsicValue);
                    extrinsicValue = Math.Round(value, 5);
                    extrinsicValueValid = true;
                }
                return extrinsicValue;
            }
        }

        public double? PreviousMark
        {
            get
            {
                if (!previousMarkValid)
                {
                    previousMark = System.BitConverter.ToDouble(buffer, (PREVIOUS_MARK_OFFSET + offsetadjustment));
                    previousMarkValid = true;
                }
                return previousMark;
            }
        }

        public double? MarkChange
        {
            get
            {
                if (!markChangeValid)
                {
                    // A zero on either side yields 0 instead of a change to or from zero. Mark
                    // 1.25 against previous 1.00 gives 0.25; mark 1.25 against previous 0 gives 0.
                    double value = ((Mark != 0) && (PreviousMark != 0)) ? (double)(Mark - PreviousMark) : 0;
                    markChange = Math.Round(value, 5);
                    markChangeValid = true;
                }
                return markChange;
            }
        }

        public double? MarkChangePercent
        {
            get
            {
                if (!markChangePercentValid)
                {
                    // The same zero rule also keeps the division by PreviousMark away from zero.
                    // Mark 1.25 against previous 1.00 gives 100 * 0.25 / 1.00 = 25.
                    double value = ((Mark != 0) && (PreviousMark != 0)) ? (double)((100 * (Mark - PreviousMark)) / PreviousMark) : 0;
                    markChangePercent = Math.Round(value, 5);
                    markChangePercentValid = true;
                }
                return markChangePercent;
            }
        }

        /// <summary>
        /// Each offset is the previous one plus the width of the field before it, starting after
        /// byte 0. These are short-format positions, and getters add offsetadjustment. Fields
        /// without a getter here still take up space, so removing or resizing any entry moves every
        /// field after it.
        /// </summary>
        public static readonly Int32 SYMBOL_OFFSET = 1;
        public static readonly Int32 STRIKE_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
        public static readonly Int32 EXPIRY_OFFSET = STRIKE_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        /// <summary>
        /// The call flag and the field after it are one byte each, hence the + 1 steps that follow.
        /// </summary>
        public static readonly Int32 CALL_OFFSET = EXPIRY_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 EUROPEAN_OFFSET = CALL_OFFSET + 1;
        public static readonly Int32 BIDIV_OFFSET = EUROPEAN_OFFSET + 1;
        public static readonly Int32 ASKIV_OFFSET = BIDIV_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 MIDIV_OFFSET = ASKIV_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 DELTA_OFFSET = MIDIV_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 GAMMA_OFFSET = DELTA_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 VEGA_OFFSET = GAMMA_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 RHO_OFFSET = VEGA_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 THETA_OFFSET = RHO_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 UNDERLYERPRICE_OFFSET = THETA_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        /// <summary>
        /// This field spans SYMBOL_LENGTH bytes, so every later offset depends on that constant as
        /// well as on DOUBLE_LENGTH.
        /// </summary>
        public static readonly Int32 UNDERLYER_OFFSET = UNDERLYERPRICE_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 DIVYIELD_OFFSET = UNDERLYER_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
        public static readonly Int32 RISKFREERETURN_OFFSET = DIVYIELD_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 LASTCALCULATION_OFFSET = RISKFREERETURN_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 MIDIVPREVCLOSE_OFFSET = LASTCALCULATION_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 BIDPRICE_OFFSET = MIDIVPREVCLOSE_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 ASKPRICE_OFFSET = BIDPRICE_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 OPTION_OFFSET = ASKPRICE_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 PREVIOUS_MARK_OFFSET = OPTION_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        /// <summary>
        /// LENGTH is where the last field ends, which is the short-format message size; LONG_LENGTH
        /// adds the symbol adjustment once.
        /// </summary>
        public static readonly Int32 LENGTH = PREVIOUS_MARK_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;
        public static readonly Int32 LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;


    }
}
