/*
 * Decodes an order-key message lazily from a byte array and caches each field on first read. Set
 * binds the array, gives it to the generic decoder, and widens the order id by
 * LONG_ORDERID_LENGTH_ADJUSTMENT when that decoder reports the long format. Fields before the
 * order id keep fixed offsets. The instrument-type byte after it shifts by the same amount, and
 * LengthAdjustment exposes that amount alongside the fixed LENGTH.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    internal class OrderKeyDecoder
    {
        public const byte MSG_TYPE = 4;

        private readonly GenericDataMessageDecoder generic;

        private byte[] buffer;
        /// <summary>
        /// Extra order id bytes in the long format and 0 otherwise. It is added both to the order
        /// id length and to the instrument-type offset.
        /// </summary>
        private int orderidlengthadjustment;
        /// <summary>
        /// Growth of the record beyond LENGTH. It equals the order id adjustment because the order
        /// id is the only variable-width field.
        /// </summary>
        private int lengthadjustment;

        public static readonly int EXCODE_OFFSET = 0x1;
        public static readonly int CURRENCY_OFFSET = EXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;
        public static readonly int TIMESTAMP_OFFSET = CURRENCY_OFFSET + MelletiaWireformat.CURRENCY_LENGTH;
        public static readonly int ORDERID_OFFSET = TIMESTAMP_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly int INSTRUMENTTYPE_OFFSET = ORDERID_OFFSET + MelletiaWireformat.ORDERID_LENGTH;
        /// <summary>
        /// Base record length with the standard order id width; a long-format record is
        /// lengthadjustment bytes longer.
        /// </summary>
        public static readonly int LENGTH = INSTRUMENTTYPE_OFFSET + 0x1;

        public OrderKeyDecoder() {
            generic = new GenericDataMessageDecoder();
        }

        public OrderKeyDecoder Set(byte[] buffer) {
            Clear();
            this.generic.Set(buffer);
            // generic.Set runs on the line above so that IsLongFormat is asked only after the
            // generic decoder has this buffer. Clear has already reset both adjustments to 0.
            this.orderidlengthadjustment = this.generic.IsLongFormat ? MelletiaWireformat.LONG_ORDERID_LENGTH_ADJUSTMENT : 0x0;
            this.lengthadjustment = this.orderidlengthadjustment;
            this.buffer = buffer;
            return this;
        }

        /// <summary>
        /// Same flag-per-field caching as the other decoders: a field is decoded once per Set.
        /// </summary>
        bool excodevalid;
        string excode;
        bool currencyvalid;
        string currency;
        bool timestampvalid;
        long? timestamp;
        bool orderidvalid;
        string orderid;
        bool instrumenttypevalid;
        sbyte? instrumenttype;

        /// <summary>
        /// Zeroes both adjustments, so a reused decoder does not carry a long-format width into the
        /// next message.
        /// </summary>
        public OrderKeyDecoder Clear() {
            generic.Clear();
            orderidlengthadjustment = 0x0;
            lengthadjustment = 0x0;
            excodevalid = false;
            excode = null;
            currencyvalid = false;
            currency = null;
            timestampvalid = false;
            timestamp = null;
            timestampvalid = false;
            timestamp = null;
            orderidvalid = false;
            orderid = null;
            instrumenttypevalid = false;
            instrumenttype = null;
            this.buffer = null;
            return this;
        }

        /// <summary>
        /// Extra bytes beyond LENGTH for the currently bound buffer; 0 after Clear.
        /// </summary>
        public int LengthAdjustment {
            get {
                return lengthadjustment;
            }
        }
        public GenericDataMessageDecoder Generic {
            get {
                return generic;
            }
        }
        public string Excode {
            get {
                if (!excodevalid) {
                    excode = MelletiaWireformat.String(buffer, EXCODE_OFFSET, MelletiaWireformat.EXCODE_LENGTH);
                    excodevalid = true;
                }
                return excode;
            }
        }
        public string Currency {
            get {
                if (!currencyvalid) {
                    currency = MelletiaWireformat.String(buffer, CURRENCY_OFFSET, MelletiaWireformat.CURRENCY_LENGTH);
                    currencyvalid = true;
                }
                return currency;
            }
        }
        public long? Timestamp {
            get {
                if (!timestampvalid) {
                    timestamp = MelletiaWireformat.Long(buffer, TIMESTAMP_OFFSET);
                    timestampvalid = true;
                }
                return timestamp;
            }
        }
        public string OrderId {
            get {
                if (!orderidvalid) {
                    // Length is ORDERID_LENGTH plus the adjustment. The start offset stays fixed
                    // because only fields after the order id move.
                    orderid = MelletiaWireformat.String(buffer, ORDERID_OFFSET, MelletiaWireformat.ORDERID_LENGTH + this.orderidlengthadjustment);
                    orderidvalid = true;
                }
                return orderid;
            }
        }
        public sbyte? InstrumentType {
            get {
                if (!instrumenttypevalid) {
                    // Reads one raw byte at the shifted offset INSTRUMENTTYPE_OFFSET + adjustment.
                    // The sbyte cast maps 0x80 to 0xFF onto negative values, e.g. 0xFF becomes -1.
                    instrumenttype = (sbyte)buffer[INSTRUMENTTYPE_OFFSET + orderidlengthadjustment];
                    instrumenttypevalid = true;
                }
                return instrumenttype;
            }
        }
    }
}
