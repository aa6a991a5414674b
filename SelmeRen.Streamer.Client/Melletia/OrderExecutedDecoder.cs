/*
 * Decodes one order-executed message from a byte array lazily. Set binds the array and hands it to
 * the shared generic decoder, and each property reads its field at a fixed offset only on first
 * access, then returns the cached value on later calls. The offsets chain from offset 1, each
 * adding the previous field's wire length, so the layout never varies. Set calls Clear first, so
 * values cached from an earlier buffer are dropped and one instance can be reused across messages.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    internal class OrderExecutedDecoder
    {
        /// <summary>
        /// Message type code for this decoder; nothing in this class checks the buffer against it.
        /// </summary>
        public const byte MSG_TYPE = 125;

        private readonly GenericDataMessageDecoder generic;

        /// <summary>
        /// Held by reference, not copied: bytes changed after a field is read do not change that
        /// field's cached value. Null between Clear and the next Set.
        /// </summary>
        private byte[] buffer;

        /// <summary>
        /// Fields begin at offset 1, so no getter here reads byte 0. Each later offset is the
        /// previous offset plus the previous field's length.
        /// </summary>
        public static readonly int SYMBOL_OFFSET = 0x1;
        public static readonly int TIMESTAMP_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.LONG_SYMBOL_LENGTH;
        public static readonly int SIZE_OFFSET = TIMESTAMP_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly int SEQUENCENUMBER_OFFSET = SIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly int MATCHID_OFFSET = SEQUENCENUMBER_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly int PRICE_OFFSET = MATCHID_OFFSET + MelletiaWireformat.LONG_LENGTH;
        public static readonly int DISPLAYSIZE_OFFSET = PRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        public static readonly int MARKETMAKERID_OFFSET = DISPLAYSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
        public static readonly int ORDERID_OFFSET = MARKETMAKERID_OFFSET + MelletiaWireformat.MMID_LENGTH;
        public static readonly int AGGRESSORSIDE_OFFSET = ORDERID_OFFSET + MelletiaWireformat.ORDERID_LENGTH;
        /// <summary>
        /// Offset just past the last field, which is the fixed record length counting byte 0.
        /// </summary>
        public static readonly int LENGTH = AGGRESSORSIDE_OFFSET + MelletiaWireformat.ORDERSIDE_LENGTH;

        public OrderExecutedDecoder() {
            generic = new GenericDataMessageDecoder();
        }
        /// <summary>
        /// Returns this so calls can chain, e.g. decoder.Set(buf).Price. Clear must run first
        /// because it also nulls the buffer; assigning afterwards leaves the new array bound.
        /// </summary>
        public OrderExecutedDecoder Set(byte[] buffer) {
            Clear();
            this.generic.Set(buffer);
            this.buffer = buffer;
            return this;
        }

        /// <summary>
        /// Each value has a paired flag. The flag, not a null test on the value, records whether
        /// the field has been decoded since the last Clear. A field is therefore decoded at most
        /// once per Set, whatever value it yields.
        /// </summary>
        bool symbolvalid;
        string symbol;
        bool timestampvalid;
        long? timestamp;
        bool sizevalid;
        int? size;
        bool sequencenumbervalid;
        int? sequencenumber;
        bool matchidvalid;
        long? matchid;
        bool pricevalid;
        double? price;
        bool displaysizevalid;
        int? displaysize;
        bool marketmakeridvalid;
        string marketmakerid;
        bool orderidvalid;
        string orderid;
        bool aggressorsidevalid;
        char? aggressorside;

        /// <summary>
        /// Resets the generic decoder and every flag and cached value, and unbinds the buffer.
        /// Getters called before the next Set would pass a null buffer to the wire-format readers.
        /// </summary>
        public OrderExecutedDecoder Clear() {
            generic.Clear();
            symbolvalid = false;
            symbol = null;
            timestampvalid = false;
            timestamp = null;
            sizevalid = false;
            size = null;
            sequencenumbervalid = false;
            sequencenumber = null;
            matchidvalid = false;
            matchid = null;
            pricevalid = false;
            price = null;
            displaysizevalid = false;
            displaysize = null;
            marketmakeridvalid = false;
            marketmakerid = null;
            orderidvalid = false;
            orderid = null;
            aggressorsidevalid = false;
            aggressorside = null;
            this.buffer = null;
            return this;
        }

        public GenericDataMessageDecoder Generic {
            get {
                return generic;
            }
        }
        /// <summary>
        /// Reads LONG_SYMBOL_LENGTH bytes starting at offset 1 on first access; later reads return
        /// the cached string.
        /// </summary>
        public string Symbol {
            get {
                if (!symbolvalid) {
                    symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET, MelletiaWireformat.LONG_SYMBOL_LENGTH);
                    symbolvalid = true;
                }
                return symbol;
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
        public int? Size {
            get {
                if (!sizevalid) {
                    size = MelletiaWireformat.Int(buffer, SIZE_OFFSET);
                    sizevalid = true;
                }
                return size;
            }
        }
        public int? SequenceNumber {
            get {
                if (!sequencenumbervalid) {
                    sequencenumber = MelletiaWireformat.Int(buffer, SEQUENCENUMBER_OFFSET);
                    sequencenumbervalid = true;
                }
                return sequencenumber;
            }
        }
        public long? MatchID {
            get {
                if (!matchidvalid) {
                    matchid = MelletiaWireformat.Long(buffer, MATCHID_OFFSET);
                    matchidvalid = true;
                }
                return matchid;
            }
        }
        /// <summary>
        /// Decoded through the price helper rather than a plain integer read. PRICE_LENGTH sets the
        /// gap before DisplaySize.
        /// </summary>
        public double? Price {
            get {
                if (!pricevalid) {
                    price = MelletiaWireformat.Price.Double(buffer, PRICE_OFFSET);
                    pricevalid = true;
                }
                return price;
            }
        }
        public int? DisplaySize {
            get {
                if (!displaysizevalid) {
                    displaysize = MelletiaWireformat.Int(buffer, DISPLAYSIZE_OFFSET);
                    displaysizevalid = true;
                }
                return displaysize;
            }
        }
        /// <summary>
        /// Fixed-width string of MMID_LENGTH bytes, which places OrderID directly after it.
        /// </summary>
        public string MarketMakerID {
            get {
                if (!marketmakeridvalid) {
                    marketmakerid = MelletiaWireformat.String(buffer, MARKETMAKERID_OFFSET, MelletiaWireformat.MMID_LENGTH);
                    marketmakeridvalid = true;
                }
                return marketmakerid;
            }
        }
        public string OrderID {
            get {
                if (!orderidvalid) {
                    orderid = MelletiaWireformat.String(buffer, ORDERID_OFFSET, MelletiaWireformat.ORDERID_LENGTH);
                    orderidvalid = true;
                }
                return orderid;
            }
        }
        /// <summary>
        /// Last field: a single char at AGGRESSORSIDE_OFFSET, with LENGTH ending right after it.
        /// </summary>
        public char? AggressorSide {
            get {
                if (!aggressorsidevalid) {
                    aggressorside = MelletiaWireformat.Char(buffer, AGGRESSORSIDE_OFFSET);
                    aggressorsidevalid = true;
                }
                return aggressorside;
            }
        }
    }
}
