/*
 * Reads one fixed-layout price message out of a byte array, decoding each field only when it is
 * first asked for. Set clears every cached value, hands the array to a SymbolKeyDecoder, and takes
 * that decoder's LengthAdjustment as a shift added to every field offset below. Each property
 * reads its field at the static offset plus that shift, then keeps the result and a valid flag
 * until the next Set or Clear. The derived methods (Change, Vwap, Twap and the others) combine
 * those properties and cache a result only once it can be computed. The nested FLAGS class tests
 * bits of the Flags byte.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    /// <summary>
    /// A decoder for PRICEDATA data
    /// </summary>
    internal class PriceDataDecoder
    {
        public const byte MSG_TYPE = 37;

        /// <summary>
        /// Decodes the symbol key block at the start of the buffer; its LengthAdjustment sets
        /// offsetadjustment, and it also supplies CurrencyID.
        /// </summary>
        private readonly SymbolKeyDecoder symbolkey;
        /// <summary>
        /// Set stores the caller's array reference, so a change to that array after Set shows up in
        /// any field not yet read.
        /// </summary>
        private byte[] buffer = null;
        /// <summary>
        /// Added to every fixed offset so the whole layout moves by the symbol key's
        /// LengthAdjustment; it is zero after Clear.
        /// </summary>
        private int offsetadjustment = 0;

        // Cached fields
        private bool lastvalid = false;
        private double? last;
        private bool prevclosevalid = false;
        private double? prevclose;
        private bool openvalid = false;
        private double? open;
        private bool highvalid = false;
        private double? high;
        private bool lowvalid = false;
        private double? low;
        private bool accumulatedvolumevalid = false;
        private double? accumulatedvolume;
        private bool lasttradetimevalid = false;
        private long? lasttradetime;
        private bool tickvalid = false;
        private char? tick;
        private bool lasttradesizevalid = false;
        private double? lasttradesize;
        private bool vwaptradevaluevalid = false;
        private double? vwaptradevalue;
        private bool closevalid = false;
        private double? close;
        private bool ticvolumevalid = false;
        private long? ticvolume;
        private bool prelastvalid = false;
        private double? prelast;
        private bool prelasttimevalid = false;
        private long? prelasttime;
        private bool prevolumevalid = false;
        private double? prevolume;
        private bool postlastvalid = false;
        private double? postlast;
        private bool postlasttimevalid = false;
        private long? postlasttime;
        private bool postvolumevalid = false;
        private double? postvolume;
        private bool accumulatedpricevalid = false;
        private double? accumulatedprice;
        private bool haltindicatorvalid = false;
        private char? haltindicator;
        private bool haltstatusvalid = false;
        private sbyte? haltstatus;
        private bool regshostatusvalid = false;
        private char? regshostatus;
        private bool vwapvolumevalid = false;
        private double? vwapvolume;
        private bool accumulatedtradevaluevalid = false;
        private double? accumulatedtradevalue;
        private bool flagsvalid = false;
        private sbyte? flags;
        /// <summary>
        /// The flags for derived values are set only when the computation succeeds, so while an
        /// input is null or out of range the method returns null and tries again on each call.
        /// </summary>
        private bool changevalid = false;
        private double? change;
        private bool percentagechangevalid = false;
        private float? percentagechange;
        private bool pre_changevalid = false;
        private double? pre_change;
        private bool pre_percentagechangevalid = false;
        private float? pre_percentagechange;
        private bool post_changevalid = false;
        private double? post_change;
        private bool post_percentagechangevalid = false;
        private float? post_percentagechange;
        private bool vwapvalid = false;
        private double? vwap;
        private bool twapvalid = false;
        private double? twap;
        private bool lasttradeexcodevalid = false;
        private string lasttradeexcode;
        private bool currencyidvalid = false;
        private string currencyid;

        /// <summary>
        /// The one SymbolKeyDecoder is created here and reused across every Set, so a single
        /// instance decodes one message after another.
        /// </summary>
        public PriceDataDecoder()
        {
            this.symbolkey = new SymbolKeyDecoder();
        }

        /// <summary>
        /// Clear runs first so that no value cached from the previous buffer survives. The symbol
        /// key must be set before its LengthAdjustment is read, because that adjustment depends on
        /// the new buffer.
        /// </summary>
        public PriceDataDecoder Set(byte[] buffer)
        {
            this.Clear();
            this.symbolkey.Set(buffer);
            // If the symbol key reports an adjustment of k, Last is read at LAST_OFFSET + k and
            // every other field moves by the same k.
            this.offsetadjustment = this.symbolkey.LengthAdjustment;
            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Resets the symbol key, the offset shift and every value with its flag, and drops the
        /// buffer reference. After this the getters have no buffer to read, so Set must be called
        /// before any field is read again.
        /// </summary>
        public PriceDataDecoder Clear()
        {
            this.symbolkey.Clear();
            this.offsetadjustment = 0;
            this.lastvalid = false;
            this.last = null;
            this.prevclosevalid = false;
            this.prevclose = null;
            this.openvalid = false;
            this.open = null;
            this.highvalid = false;
            this.high = null;
            this.lowvalid = false;
            this.low = null;
            this.accumulatedvolumevalid = false;
            this.accumulatedvolume = null;
            this.lasttradetimevalid = false;
            this.lasttradetime = null;
            this.tickvalid = false;
            this.tick = null;
            this.lasttradesizevalid = false;
            this.lasttradesize = null;
            this.vwaptradevaluevalid = false;
            this.vwaptradevalue = null;
            this.closevalid = false;
            this.close = null;
            this.ticvolumevalid = false;
            this.ticvolume = null;
            this.prelastvalid = false;
            this.prelast = null;
            this.prelasttimevalid = false;
            this.prelasttime = null;
            this.prevolumevalid = false;
            this.prevolume = null;
            this.postlastvalid = false;
            this.postlast = null;
            this.postlasttimevalid = false;
            this.postlasttime = null;
            this.postvolumevalid = false;
            this.postvolume = null;
            this.accumulatedpricevalid = false;
            this.accumulatedprice = null;
            this.haltindicatorvalid = false;
            this.haltindicator = null;
            this.haltstatusvalid = false;
            this.haltstatus = null;
            this.regshostatusvalid = false;
            this.regshostatus = null;
            this.vwapvolumevalid = false;
            this.vwapvolume = null;
            this.accumulatedtradevaluevalid = false;
            this.accumulatedtradevalue = null;
            this.flagsvalid = false;
            this.flags = null;
            this.changevalid = false;
            this.change = null;
            this.percentagechangevalid = false;
            this.percentagechange = null;
            this.pre_changevalid = false;
            this.pre_change = null;
            this.pre_percentagechangevalid = false;
            this.pre_percentagechange = null;
            this.post_changevalid = false;
            this.post_change = null;
            this.post_percentagechangevalid = false;
            this.post_percentagechange = null;
            this.vwapvalid = false;
            this.vwap = null;
            this.vwapvolume = null;
            this.twapvalid = false;
            this.twap = null;
            this.buffer = null;
            this.lasttradeexcodevalid = false;
            this.lasttradeexcode = null;
            this.currencyidvalid = false;
            this.currencyid = null;

            return this;
        }

        /// <summary>
        /// Decoder for the PRICEDATA_MSG symbol key
        /// <summary>
        public SymbolKeyDecoder SymbolKey
        {
            // Returns the shared instance, whose contents are replaced by the next Set or Clear.
            get { return this.symbolkey; }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.last as a price
        /// <summary>
        public double? Last
        {
            get
            {
                // The first read decodes the price at the shifted offset; later reads return the
                // cached value until Set or Clear.
                if (!this.lastvalid)
                {
                    this.last = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.LAST_OFFSET + this.offsetadjustment);
                    this.lastvalid = true;
                }

                return this.last;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.prev_close as a price
        /// <summary>
        public double? PrevClose
        {
            get
            {
                if (!this.prevclosevalid)
                {
                    this.prevclose = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.PREV_CLOSE_OFFSET + this.offsetadjustment);
                    this.prevclosevalid = true;
                }

                return this.prevclose;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.open as a price
        /// <summary>
        public double? Open
        {
            get
            {
                if (!this.openvalid)
                {
                    this.open = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.OPEN_OFFSET + this.offsetadjustment);
                    this.openvalid = true;
                }

                return this.open;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.high as a price
        /// <summary>
        public double? High
        {
            get
            {
                if (!this.highvalid)
                {
                    this.high = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.HIGH_OFFSET + this.offsetadjustment);
                    this.highvalid = true;
                }

                return this.high;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.low as a price
        /// <summary>
        public double? Low
        {
            get
            {
                if (!this.lowvalid)
                {
                    this.low = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.LOW_OFFSET + this.offsetadjustment);
                    this.lowvalid = true;
                }

                return this.low;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.accumulated_volume as a QMLongDecimalDecoder
        /// <summary>
        public double? AccumulatedVolume
        {
            get
            {
                if (!this.accumulatedvolumevalid)
                {
                    // The long-decimal volume takes two positions: the value at VOLUME_OFFSET and
                    // a separate type byte at VOLUMETYPE_OFFSET near the end of the message. Both
                    // are shifted by the same adjustment.
                    this.accumulatedvolume = MelletiaWireformat.QMLongDecimal.Double(
                            this.buffer,
                            PriceDataDecoder.VOLUME_OFFSET + this.offsetadjustment,
                            PriceDataDecoder.VOLUMETYPE_OFFSET + this.offsetadjustment);
                    this.accumulatedvolumevalid = true;
                }

                return this.accumulatedvolume;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.last_trade_time as a long
        /// <summary>
        public long? LastTradeTime
        {
            get
            {
                if (!this.lasttradetimevalid)
                {
                    // Decodes the long-sized field that follows the volume value; the result is
                    // cached like the other fields.
                    this.lasttradetime = MelletiaWireformat.Long(
                            this.buffer,
                            PriceDataDecoder.LAST_TRADETIME_OFFSET + this.offsetadjustment);
                    this.lasttradetimevalid = true;
                }

                return this.lasttradetime;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.tick as a char
        /// <summary>
        public char? Tick
        {
            get
            {
                if (!this.tickvalid)
                {
                    // Tick takes one byte in the layout, since the next offset is TICK_OFFSET + 1.
                    this.tick = MelletiaWireformat.Char(
                            this.buffer, PriceDataDecoder.TICK_OFFSET + this.offsetadjustment);
                    this.tickvalid = true;
                }

                return this.tick;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.last_trade_size as a QMDecimalDecoder
        /// <summary>
        public double? LastTradeSize
        {
            get
            {
                if (!this.lasttradesizevalid)
                {
                    // Trade size uses the shorter QMDecimal form over an INT_LENGTH field, and its
                    // type byte is the last byte of the message.
                    this.lasttradesize = MelletiaWireformat.QMDecimal.Double(
                            this.buffer,
                            PriceDataDecoder.LAST_TRADESIZE_OFFSET + this.offsetadjustment,
                            PriceDataDecoder.LAST_TRADESIZETYPE_OFFSET + this.offsetadjustment);
                    this.lasttradesizevalid = true;
                }

                return this.lasttradesize;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.vwap_trade_value as a PriceDecoder
        /// <summary>
        public double? VwapTradeValue
        {
            get
            {
                if (!this.vwaptradevaluevalid)
                {
                    this.vwaptradevalue = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.VWAPTRADEVALUE_OFFSET + this.offsetadjustment);
                    this.vwaptradevaluevalid = true;
                }

                return this.vwaptradevalue;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.close as a PriceDecoder
        /// <summary>
        public double? Close
        {
            get
            {
                if (!this.closevalid)
                {
                    this.close = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.CLOSE_OFFSET + this.offsetadjustment);
                    this.closevalid = true;
                }

                return this.close;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.tic_volume as a long
        /// <summary>
        public long? TicVolume
        {
            get
            {
                if (!this.ticvolumevalid)
                {
                    // TicVolume is also the divisor for Twap, so reading it here fills the cache
                    // that Twap uses.
                    this.ticvolume = MelletiaWireformat.Long(
                            this.buffer, PriceDataDecoder.TICVOLUME_OFFSET + this.offsetadjustment);
                    this.ticvolumevalid = true;
                }

                return this.ticvolume;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.pre_last as a PriceDecoder
        /// <summary>
        public double? PreLast
        {
            get
            {
                if (!this.prelastvalid)
                {
                    this.prelast = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.PRE_LAST_OFFSET + this.offsetadjustment);
                    this.prelastvalid = true;
                }

                return this.prelast;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.pre_last_time as a long
        /// <summary>
        public long? PreLastTime
        {
            get
            {
                if (!this.prelasttimevalid)
                {
                    this.prelasttime = MelletiaWireformat.Long(
                            this.buffer,
                            PriceDataDecoder.PRE_LASTTIME_OFFSET + this.offsetadjustment);
                    this.prelasttimevalid = true;
                }

                return this.prelasttime;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.pre_volume as a QMLongDecimalDecoder
        /// <summary>
        public double? PreVolume
        {
            get
            {
                if (!this.prevolumevalid)
                {
                    // Uses the same two-offset long-decimal decode as AccumulatedVolume, with its
                    // own type byte at PRE_VOLUMETYPE_OFFSET.
                    this.prevolume = MelletiaWireformat.QMLongDecimal.Double(
                            this.buffer,
                            PriceDataDecoder.PRE_VOLUME_OFFSET + this.offsetadjustment,
                            PriceDataDecoder.PRE_VOLUMETYPE_OFFSET + this.offsetadjustment);
                    this.prevolumevalid = true;
                }

                return this.prevolume;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.post_last as a PriceDecoder
        /// <summary>
        public double? PostLast
        {
            get
            {
                if (!this.postlastvalid)
                {
                    this.postlast = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.POST_LAST_OFFSET + this.offsetadjustment);
                    this.postlastvalid = true;
                }

                return this.postlast;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.post_last_time as a long
        /// <summary>
        public long? PostLastTime
        {
            get
            {
                if (!this.postlasttimevalid)
                {
                    this.postlasttime = MelletiaWireformat.Long(
                            this.buffer,
                            PriceDataDecoder.POST_LASTTIME_OFFSET + this.offsetadjustment);
                    this.postlasttimevalid = true;
                }

                return this.postlasttime;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.post_volume as a QMLongDecimalDecoder
        /// <summary>
        public double? PostVolume
        {
            get
            {
                if (!this.postvolumevalid)
                {
                    // Uses the same two-offset decode as the other volumes, with its type byte at
                    // POST_VOLUMETYPE_OFFSET.
                    this.postvolume = MelletiaWireformat.QMLongDecimal.Double(
                            this.buffer,
                            PriceDataDecoder.POST_VOLUME_OFFSET + this.offsetadjustment,
                            PriceDataDecoder.POST_VOLUMETYPE_OFFSET + this.offsetadjustment);
                    this.postvolumevalid = true;
                }

                return this.postvolume;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.accumulated_price as a PriceDecoder
        /// <summary>
        public double? AccumulatedPrice
        {
            get
            {
                if (!this.accumulatedpricevalid)
                {
                    this.accumulatedprice = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.ACCPRICE_OFFSET + this.offsetadjustment);
                    this.accumulatedpricevalid = true;
                }

                return this.accumulatedprice;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.halt_indicator as a char
        /// <summary>
        public char? HaltIndicator
        {
            get
            {
                if (!this.haltindicatorvalid)
                {
                    this.haltindicator = MelletiaWireformat.Char(
                            this.buffer,
                            PriceDataDecoder.HALTINDICATOR_OFFSET + this.offsetadjustment);
                    this.haltindicatorvalid = true;
                }

                return this.haltindicator;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.halt_status as a signed byte
        /// <summary>
        public sbyte? HaltStatus
        {
            get
            {
                if (!this.haltstatusvalid)
                {
                    // The byte is read directly and cast to signed. In the default unchecked
                    // context, values 128 to 255 wrap to -128 to -1; for example, 0xFF gives -1.
                    this.haltstatus = (sbyte)this.buffer[
                            PriceDataDecoder.HALTSTATUS_OFFSET + this.offsetadjustment];
                    this.haltstatusvalid = true;
                }

                return this.haltstatus;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.reg_sho_status as a char
        /// <summary>
        public char? RegShoStatus
        {
            get
            {
                if (!this.regshostatusvalid)
                {
                    // Same one-byte character decode as HaltIndicator, from the byte right after
                    // the halt status.
                    this.regshostatus = MelletiaWireformat.Char(
                            this.buffer,
                            PriceDataDecoder.REGSHOSTATUS_OFFSET + this.offsetadjustment);
                    this.regshostatusvalid = true;
                }

                return this.regshostatus;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.vwap_volume as a QMLongDecimalDecoder
        /// <summary>
        public double? VwapVolume
        {
            get
            {
                if (!this.vwapvolumevalid)
                {
                    // The volume value and its type byte come from separate positions; this value
                    // is the divisor for Vwap.
                    this.vwapvolume = MelletiaWireformat.QMLongDecimal.Double(
                            this.buffer,
                            PriceDataDecoder.VWAPVOLUME_OFFSET + this.offsetadjustment,
                            PriceDataDecoder.VWAP_VOLUMETYPE_OFFSET + this.offsetadjustment);
                    this.vwapvolumevalid = true;
                }

                return this.vwapvolume;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.accumulated_trade_value as a PriceDecoder
        /// <summary>
        public double? AccumulatedTradeValue
        {
            get
            {
                if (!this.accumulatedtradevaluevalid)
                {
                    this.accumulatedtradevalue = MelletiaWireformat.Price.Double(
                            this.buffer, PriceDataDecoder.TRADEVALUE_OFFSET + this.offsetadjustment);
                    this.accumulatedtradevaluevalid = true;
                }

                return this.accumulatedtradevalue;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.flags as a signed byte
        /// @see FLAGS provided for flag evaluation
        /// <summary>
        public sbyte? Flags
        {
            get
            {
                if (!this.flagsvalid)
                {
                    // Read and cast in the same way as HaltStatus. Pass the value to
                    // FLAGS.IsAnnualHigh or IsAnnualLow to test its bits.
                    this.flags = (sbyte)this.buffer[
                            PriceDataDecoder.FLAGS_OFFSET + this.offsetadjustment];
                    this.flagsvalid = true;
                }

                return this.flags;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.last as a PriceDecoder then calculates (last - prev_close)
        /// @return (last - prev_close)
        /// <summary>
        public double? Change()
        {
            // Calls the Last and PrevClose properties, which decode and cache their own fields.
            // With Last 10.5 and PrevClose 10.0 the result is 0.5. If either is null, the result
            // stays null and nothing is cached.
            if (!this.changevalid)
            {
                if (this.Last != null)
                {
                    if (this.PrevClose != null)
                    {
                        this.change = this.Last - this.PrevClose;
                        this.changevalid = true;
                    }
                }
            }

            return this.change;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.last as a PriceDecoder then calculates ((last - prev_close) / prev_close * 100)
        /// @return ((last - prev_close) / prev_close * 100)
        /// <summary>
        public float? PercentageChange()
        {
            if (!this.percentagechangevalid)
            {
                if (this.Last != null)
                {
                    if (this.PrevClose != null)
                    {
                        // The PrevClose > 0 guard keeps zero or negative closes from being used as
                        // a divisor. With Last 10.5 and PrevClose 10.0: (0.5 / 10.0) * 100 = 5,
                        // stored as the float 5f. The cast to float can drop precision.
                        if (this.PrevClose > 0.0)
                        {
                            this.percentagechange = (float)(((this.Last - this.PrevClose)
                                / this.PrevClose) * 100);
                            this.percentagechangevalid = true;
                        }
                    }
                }
            }

            return this.percentagechange;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.pre_last as a PriceDecoder then calculates
        /// (pre_last - close) if close is valid, otherwise (pre_last - prev_close)
        /// @return see method description
        /// <summary>
        public double? PreMarketChange()
        {
            if (!this.pre_changevalid)
            {
                if (this.PreLast != null)
                {
                    // Close is preferred over PrevClose. PrevClose is used only when Close is
                    // null, so a Close of zero still gives PreLast - 0.
                    if (this.Close != null)
                    {
                        this.pre_change = this.PreLast - this.Close;
                        this.pre_changevalid = true;
                    }
                    else
                    {
                        if (this.PrevClose != null)
                        {
                            this.pre_change = this.PreLast - this.PrevClose;
                            this.pre_changevalid = true;
                        }
                    }
                }
            }

            return this.pre_change;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.pre_last, PriceDataMessage.close, and PriceDataMessage.PreviousClose, then calculates
        /// (((pre_last - close) / close) * 100), if close is valid and positive, otherwise (((pre_last - prev_close) / prev_close) * 100)
        /// @return see method description
        /// <summary>
        public float? PreMarketPercentageChange()
        {
            if (!this.pre_percentagechangevalid)
            {
                if (this.PreLast != null)
                {
                    // Unlike PreMarketChange, this falls back to PrevClose when Close is null or
                    // not above zero.
                    if (this.Close != null)
                    {
                        if (this.Close > 0.0)
                        {
                            this.pre_percentagechange = (float)(((this.PreLast - this.Close)
                                / this.Close) * 100);
                            this.pre_percentagechangevalid = true;
                        }
                    }

                    // For example, with PreLast 21, Close 0 and PrevClose 20, the Close branch is
                    // skipped and (21 - 20) / 20 * 100 = 5.
                    if (!this.pre_percentagechangevalid && this.PrevClose != null)
                    {
                        if (this.PrevClose > 0.0)
                        {
                            this.pre_percentagechange = (float)(((this.PreLast - this.PrevClose)
                                / this.PrevClose) * 100);
                            this.pre_percentagechangevalid = true;
                        }
                    }
                }
            }

            return this.pre_percentagechange;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.post_last and PriceDataMessage.last, then calculates (post_last - last)
        /// @return (post_last - last)
        /// <summary>
        public double? PostMarketChange()
        {
            if (!this.post_changevalid)
            {
                if (this.PostLast != null)
                {
                    // Post-market change is measured against Last, not against Close. With
                    // PostLast 11 and Last 10 the result is 1.
                    if (this.Last != null)
                    {
                        this.post_change = this.PostLast - this.Last;
                        this.post_changevalid = true;
                    }
                }
            }

            return this.post_change;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.post_last and PriceDataMessage.last, then calculates
        /// (((post_last - last) / last) * 100)
        /// @return (((post_last - last) / last) * 100)
        /// <summary>
        public float? PostMarketPercentageChange()
        {
            if (!this.post_percentagechangevalid)
            {
                if (this.PostLast != null)
                {
                    if (this.Last != null)
                    {
                        // Last must be positive because it is the divisor. With PostLast 11 and
                        // Last 10: (1 / 10) * 100 = 10, as a float.
                        if (this.Last > 0.0)
                        {
                            this.post_percentagechange = (float)(((this.PostLast - this.Last)
                                / this.Last) * 100);
                            this.post_percentagechangevalid = true;
                        }
                    }
                }
            }

            return this.post_percentagechange;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.vwap_trade_value  amd PriceDataMessage.vwap_volume, then calculates
        /// (vwap_trade_value / vwap_volume)
        /// @return (vwap_trade_value / vwap_volume)
        /// <summary>
        public double? Vwap()
        {
            if (!this.vwapvalid)
            {
                if (this.VwapTradeValue != null)
                {
                    if (this.VwapVolume != null)
                    {
                        // Volume must be positive to be a divisor. With a VwapTradeValue of 1000
                        // and a VwapVolume of 50, the VWAP is 20. A zero or null volume leaves the
                        // result null.
                        if (this.VwapVolume > 0.0)
                        {
                            this.vwap = this.VwapTradeValue / this.VwapVolume;
                            this.vwapvalid = true;
                        }
                    }
                }
            }

            return this.vwap;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.accumulated_price and PriceDataMessage.tic_volume, then calculates
        /// (accumulated_price / tic_volume)
        /// @return (accumulated_price / tic_volume)
        /// <summary>
        public double? Twap()
        {
            if (!this.twapvalid)
            {
                if (this.AccumulatedPrice != null)
                {
                    if (this.TicVolume != null)
                    {
                        // The long? TicVolume is promoted to double for the division. With
                        // AccumulatedPrice 250 and TicVolume 10 the result is 25.0. A zero tick
                        // count leaves the result null.
                        if (this.TicVolume > 0)
                        {
                            this.twap = this.AccumulatedPrice / this.TicVolume;
                            this.twapvalid = true;
                        }
                    }
                }
            }

            return this.twap;
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.last_trade_excode
        /// <summary>
        public string LastTradeExcode
        {
            get
            {
                if (!this.lasttradeexcodevalid)
                {
                    // Reads a fixed EXCODE_LENGTH string that starts right after the flags byte,
                    // shifted like the other fields.
                    this.lasttradeexcode = MelletiaWireformat.String(
                            this.buffer,
                            PriceDataDecoder.LASTTRADE_EXCODE_OFFSET + this.offsetadjustment,
                            MelletiaWireformat.EXCODE_LENGTH);
                    this.lasttradeexcodevalid = true;
                }

                return this.lasttradeexcode;
            }
        }

        /// <summary>
        /// Decodes PRICEDATA_MSG.currency_id
        /// <summary>
        public string CurrencyID
        {
            get
            {
                if (!this.currencyidvalid)
                {
                    // Comes from the symbol key decoder, not from a price field, and is cached
                    // here separately from that decoder.
                    this.currencyid = this.symbolkey.CurrencyId;
                    this.currencyidvalid = true;
                }

                return this.currencyid;
            }
        }

        /// <summary>
        /// Price fields begin right after the short-format symbol key. Each static readonly offset
        /// below builds on the one before it, and C# runs static initializers in textual order.
        /// Moving one of them above the field it depends on would make it read that field as 0.
        /// </summary>
        public static readonly int LAST_OFFSET = SymbolKeyDecoder.LENGTH;

        public static readonly int PREV_CLOSE_OFFSET =
            PriceDataDecoder.LAST_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int OPEN_OFFSET =
            PriceDataDecoder.PREV_CLOSE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int HIGH_OFFSET =
            PriceDataDecoder.OPEN_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int LOW_OFFSET =
            PriceDataDecoder.HIGH_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int VOLUME_OFFSET =
            PriceDataDecoder.LOW_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        /// <summary>
        /// The volume value takes LONG_LENGTH, so the last trade time starts LONG_LENGTH bytes
        /// after VOLUME_OFFSET.
        /// </summary>
        public static readonly int LAST_TRADETIME_OFFSET =
            PriceDataDecoder.VOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int TICK_OFFSET =
            PriceDataDecoder.LAST_TRADETIME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        /// <summary>
        /// One byte for the tick character.
        /// </summary>
        public static readonly int LAST_TRADESIZE_OFFSET =
            PriceDataDecoder.TICK_OFFSET + 1;

        /// <summary>
        /// Trade size takes INT_LENGTH bytes, unlike the LONG_LENGTH volumes.
        /// </summary>
        public static readonly int VWAPTRADEVALUE_OFFSET =
            PriceDataDecoder.LAST_TRADESIZE_OFFSET + MelletiaWireformat.INT_LENGTH;

        public static readonly int CLOSE_OFFSET =
            PriceDataDecoder.VWAPTRADEVALUE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int TICVOLUME_OFFSET =
            PriceDataDecoder.CLOSE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        /// <summary>
        /// TicVolume takes LONG_LENGTH, so the pre-market block starts after it.
        /// </summary>
        public static readonly int PRE_LAST_OFFSET =
            PriceDataDecoder.TICVOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int PRE_LASTTIME_OFFSET =
            PriceDataDecoder.PRE_LAST_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int PRE_VOLUME_OFFSET =
            PriceDataDecoder.PRE_LASTTIME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int POST_LAST_OFFSET =
            PriceDataDecoder.PRE_VOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int POST_LASTTIME_OFFSET =
            PriceDataDecoder.POST_LAST_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int POST_VOLUME_OFFSET =
            PriceDataDecoder.POST_LASTTIME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        public static readonly int ACCPRICE_OFFSET =
            PriceDataDecoder.POST_VOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        /// <summary>
        /// Halt indicator, halt status and Reg SHO status each take a single byte, one after
        /// another.
        /// </summary>
        public static readonly int HALTINDICATOR_OFFSET =
            PriceDataDecoder.ACCPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int HALTSTATUS_OFFSET =
            PriceDataDecoder.HALTINDICATOR_OFFSET + 1;

        public static readonly int REGSHOSTATUS_OFFSET =
            PriceDataDecoder.HALTSTATUS_OFFSET + 1;

        public static readonly int VWAPVOLUME_OFFSET =
            PriceDataDecoder.REGSHOSTATUS_OFFSET + 1;

        public static readonly int TRADEVALUE_OFFSET =
            PriceDataDecoder.VWAPVOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;

        /// <summary>
        /// The trade value price comes right after the VWAP volume's LONG_LENGTH bytes; the flags
        /// byte follows it.
        /// </summary>
        public static readonly int FLAGS_OFFSET =
            PriceDataDecoder.TRADEVALUE_OFFSET + MelletiaWireformat.PRICE_LENGTH;

        public static readonly int LASTTRADE_EXCODE_OFFSET =
            PriceDataDecoder.FLAGS_OFFSET + 1;

        // Extra length-only fields
        public static readonly int VOLUMETYPE_OFFSET =
            PriceDataDecoder.LASTTRADE_EXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;

        /// <summary>
        /// The volume and trade-size type bytes sit after the exchange code, one byte each, in this
        /// order: volume, pre, post, VWAP volume, last trade size.
        /// </summary>
        public static readonly int PRE_VOLUMETYPE_OFFSET =
            PriceDataDecoder.VOLUMETYPE_OFFSET + 1;

        public static readonly int POST_VOLUMETYPE_OFFSET =
            PriceDataDecoder.PRE_VOLUMETYPE_OFFSET + 1;

        public static readonly int VWAP_VOLUMETYPE_OFFSET =
            PriceDataDecoder.POST_VOLUMETYPE_OFFSET + 1;

        public static readonly int LAST_TRADESIZETYPE_OFFSET =
            PriceDataDecoder.VWAP_VOLUMETYPE_OFFSET + 1;

        /// <summary>
        /// Size of the short-format message: the offset of the last type byte plus one.
        /// </summary>
        public static readonly int LENGTH = PriceDataDecoder.LAST_TRADESIZETYPE_OFFSET + 1;

        /// <summary>
        /// The long-symbol size adds MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT to LENGTH.
        /// </summary>
        public static readonly int LONG_LENGTH = PriceDataDecoder.LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

        /// <summary>
        /// Bit tests on the value from Flags; the sbyte? result converts to int? implicitly.
        /// </summary>
        public static class FLAGS
        {
            /// <summary>
            /// Are the flags indicating price is an annual high?
            /// <summary>
            public static bool IsAnnualHigh(int? flags)
            {
                // A null flags value counts as neither an annual high nor an annual low.
                if (flags == null)
                    return false;
                // The mask keeps only bit 0x1. For example, flags 3 gives 1 (true) and flags 2
                // gives 0 (false). A negative sbyte such as -1 has every bit set, so it tests
                // true.
                int? a = flags & PriceDataDecoder.FLAGS.ANNUAL_HIGH_FLAG;
                return a != null && (int)a > 0;
            }

            /// <summary>
            /// Are the flags indicating price is an annual low?
            /// <summary>
            public static bool IsAnnualLow(int? flags)
            {
                if (flags == null)
                    return false;
                // Flags 2 or 3 keep bit 0x2 and return true; flags 1 returns false.
                int? a = flags & PriceDataDecoder.FLAGS.ANNUAL_LOW_FLAG;
                return a != null && (int)a > 0;
            }

            /// <summary>
            /// Bit masks applied to the flags byte by the two tests above.
            /// </summary>
            public static int ANNUAL_HIGH_FLAG = 0x1;
            public static int ANNUAL_LOW_FLAG = 0x2;
        }

    }
}
