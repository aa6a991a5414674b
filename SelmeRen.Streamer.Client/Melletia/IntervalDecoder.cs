/*
 * Decodes a message carrying open, low, high and last prices, volume, three timestamps, trade
 * value and a period from a byte buffer, reading each field on first access and caching it. Set
 * clears the cache and lets a SymbolKeyDecoder parse the leading symbol key from the same buffer.
 * It then takes that decoder's LengthAdjustment as the shift for every later field. Vwap is
 * derived from the cached TradeValue and Volume rather than read from the buffer.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    internal class IntervalDecoder
    {
        public const byte MSG_TYPE = 15;

        /// <summary>
        /// Parses the symbol key at the start of the buffer; its LengthAdjustment decides where
        /// every later field sits.
        /// </summary>
        private SymbolKeyDecoder symbolkey;

        private Byte[] buffer;

        /// <summary>
        /// Added to every field offset, because the offsets below assume the short symbol key.
        /// </summary>
        private Int32 offsetadjustment;

        private Boolean openvalid;
        private Double? open;

        private Boolean lowvalid;
        private Double? low;

        private Boolean highvalid;
        private Double? high;

        private Boolean lastvalid;
        private Double? last;

        private Boolean volumevalid;
        private double? volume;

        private Boolean starttimevalid;
        private Int64? starttime;

        private Boolean opentimevalid;
        private Int64? opentime;

        private Boolean lasttimevalid;
        private Int64? lasttime;

        private Boolean tradevaluevalid;
        private Int64? tradevalue;

        private Boolean vwapvalid;
        private Double? vwap;

        private Boolean periodmsvalid;
        private Int32? periodms;

        public IntervalDecoder()
        {
            symbolkey = new SymbolKeyDecoder();
        }

        /// <summary>
        /// Clear runs first so that cached values from an earlier message don't leak into this one.
        /// The adjustment can only be taken after symbolkey.Set has parsed the new buffer.
        /// </summary>
        public IntervalDecoder Set(byte[] buffer)
        {
            Clear();

            symbolkey.Set(buffer);
            offsetadjustment = symbolkey.LengthAdjustment;

            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Resets every flag, the symbol key and the buffer. Getters need Set again before they can
        /// read.
        /// </summary>
        public IntervalDecoder Clear()
        {
            symbolkey.Clear();
            offsetadjustment = 0;

            openvalid = false;
            open = null;

            lowvalid = false;
            low = null;

            highvalid = false;
            high = null;

            lastvalid = false;
            last = null;

            volumevalid = false;
            volume = null;

            starttimevalid = false;
            starttime = null;

            opentimevalid = false;
            opentime = null;

            lasttimevalid = false;
            lasttime = null;

            tradevaluevalid = false;
            tradevalue = null;

            vwapvalid = false;
            vwap = null;

            periodmsvalid = false;
            periodms = null;

            buffer = null;            
            return this;
        }

        public SymbolKeyDecoder SymbolKey
        {
            get
            {
                return symbolkey;
            }
        }

        public Double? Open
        {
            get
            {
                if (!openvalid)
                {
                    open = MelletiaWireformat.Price.Double(buffer, OPEN_OFFSET + offsetadjustment);
                    openvalid = true;
                }
                return open;
            }
        }

        public Double? Low
        {
            get
            {
                if (!lowvalid)
                {
                    low = MelletiaWireformat.Price.Double(buffer, LOW_OFFSET + offsetadjustment);
                    lowvalid = true; 
                }
                return low;
            }
        }

        public Double? High
        {
            get
            {
                if (!highvalid)
                {
                    high = MelletiaWireformat.Price.Double(buffer, HIGH_OFFSET + offsetadjustment);
                    highvalid = true;
                }
                return high;
            }
        }

        public Double? Last
        {
            get
            {
                if (!lastvalid)
                {
                    last = MelletiaWireformat.Price.Double(buffer, LAST_OFFSET + offsetadjustment);
                    lastvalid = true;
                }
                return last;
            }
        }

        public Double? Volume
        {
            get
            {
                if (!volumevalid)
                {
                    // Volume needs two positions: a long-sized value at VOLUME_OFFSET and a
                    // separate type byte at VOLUMETYPE_OFFSET, much later in the layout. Both get
                    // the same adjustment, and the wire-format decoder combines them into one
                    // double.
                    volume = MelletiaWireformat.QMLongDecimal.Double(buffer, VOLUME_OFFSET + offsetadjustment, VOLUMETYPE_OFFSET + offsetadjustment);
                    volumevalid = true;
                }
                return volume;
            }
        }

        public Int64? StartTime
        {
            get
            {
                if (!starttimevalid)
                {
                    starttime = MelletiaWireformat.Long(buffer, STARTTIME_OFFSET + offsetadjustment);
                    starttimevalid = true;
                }
                return starttime;
            }
        }

        public Int64? OpenTime
        {
            get
            {
                if (!opentimevalid)
                {
                    opentime = MelletiaWireformat.Long(buffer, OPENTIME_OFFSET + offsetadjustment);
                    opentimevalid = true;
                }
                return opentime;
            }
        }

        public Int64? LastTime
        {
            get
            {
                if (!lasttimevalid)
                {
                    lasttime = MelletiaWireformat.Long(buffer, LASTTIME_OFFSET + offsetadjustment);
                    lasttimevalid = true;
                }
                return lasttime;
            }
        }

        public Int64? TradeValue
        {
            get
            {
                if (!tradevaluevalid)
                {
                    tradevalue = MelletiaWireformat.Long(buffer, TRADEVALUE_OFFSET + offsetadjustment);
                    tradevaluevalid = true;
                }
                return tradevalue;
            }
        }

        /// <summary>
        /// A method rather than a property. It divides TradeValue by Volume when Volume is
        /// positive, so trade value 1000 and volume 40 give 25. When Volume is null, zero or
        /// negative, vwap stays null, and because the flag is still set that null stays cached
        /// until the next Clear.
        /// </summary>
        public Double? Vwap()
        {
            if (!vwapvalid)
            {
                if (this.Volume != null && Volume > 0)
                   vwap = TradeValue / (Double?)Volume;
                vwapvalid = true;
            }
            return vwap;
        }

        public Int32? PeriodMs
        {
            get
            {
                if (!periodmsvalid)
                {
                    periodms = MelletiaWireformat.Int(buffer, PERIODMS_OFFSET + offsetadjustment);
                    periodmsvalid = true;
                }
                return periodms;
            }
        }

        /// <summary>
        /// Fields start right after the fixed-size symbol key block. Each offset is the previous
        /// one plus its field's width; these are short-format positions to which getters add
        /// offsetadjustment.
        /// </summary>
        public static readonly Int32 OPEN_OFFSET = SymbolKeyDecoder.LENGTH;
        public static readonly Int32 LOW_OFFSET = OPEN_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        public static readonly Int32 HIGH_OFFSET = LOW_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        public static readonly Int32 LAST_OFFSET = HIGH_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        public static readonly Int32 VOLUME_OFFSET = LAST_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        public static readonly Int32 STARTTIME_OFFSET = VOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly Int32 OPENTIME_OFFSET = STARTTIME_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly Int32 LASTTIME_OFFSET = OPENTIME_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly Int32 TRADEVALUE_OFFSET = LASTTIME_OFFSET + MelletiaWireformat.LONG_LENGTH;
        /// <summary>
        /// The volume type is a single byte after trade value, hence the + 1 before
        /// PERIODMS_OFFSET.
        /// </summary>
        public static readonly Int32 VOLUMETYPE_OFFSET = TRADEVALUE_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly Int32 PERIODMS_OFFSET = VOLUMETYPE_OFFSET + 1;
        /// <summary>
        /// LENGTH is the short-format message size; LONG_LENGTH adds the long-symbol adjustment
        /// once.
        /// </summary>
        public static readonly Int32 LENGTH = PERIODMS_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly Int32 LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;
    }
}
