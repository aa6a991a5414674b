/*
 * Decodes an imbalance status message from a byte buffer, reading each field on first access and
 * caching it behind a paired flag. Set clears all cached values, passes the buffer to a
 * GenericDataMessageDecoder, and uses that decoder's long-format flag to lengthen the symbol and
 * shift every later field by the same amount. Prices go through the wire-format price decoder.
 * Integers and the side character use their own wire-format readers, and the imbalance type is
 * taken straight from a single byte.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
    internal class ImbalanceStatusDecoder
    {
        public const byte MSG_TYPE = 51;

        private GenericDataMessageDecoder generic;

        private byte[] buffer;

        /// <summary>
        /// symbollengthadjustment widens the symbol read; offsetadjustment shifts the fields after
        /// it and is always given the same value.
        /// </summary>
        private Int32 symbollengthadjustment;
        private Int32 offsetadjustment;

        private bool symbolvalid;
        private string symbol;

        private bool imbalancetypevalid;
        private SByte? imbalancetype;

        private bool timestampvalid;
        private long? timestamp;

        private bool referencepricevalid;
        private Double? referenceprice;

        private bool sizevalid;
        private long? size;

        private bool sidevalid;
        private Char? side;

        private bool pairedvolumevalid;
        private Int32? pairedvolume;

        private bool nearindicativepricevalid;
        private Double? nearindicativeprice;

        private bool farindicativepricevalid;
        private Double? farindicativeprice;

        public ImbalanceStatusDecoder()
        {
            generic = new GenericDataMessageDecoder();
        }

        /// <summary>
        /// Clear runs first so that no field cached from an earlier buffer is returned for this
        /// one. The buffer is held by reference rather than copied into fields.
        /// </summary>
        public ImbalanceStatusDecoder Set(byte[] buffer)
        {
            Clear();

            generic.Set(buffer);
            symbollengthadjustment = generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;
            offsetadjustment = symbollengthadjustment;

            this.buffer = buffer;

            return this;
        }

        /// <summary>
        /// Leaves the buffer null, so field getters are usable again only after Set.
        /// </summary>
        public ImbalanceStatusDecoder Clear()
        {
            generic.Clear();
            symbollengthadjustment = 0;
            offsetadjustment = 0;

            buffer = null;

            symbol = null;
            symbolvalid = false;

            imbalancetype = null;
            imbalancetypevalid = false;

            timestamp = null;
            timestampvalid = false;

            referenceprice = null;
            referencepricevalid = false;

            size = null;
            sizevalid = false;

            side = null;
            sidevalid = false;

            pairedvolumevalid = false;
            pairedvolume = null;

            nearindicativeprice = null;
            nearindicativepricevalid = false;

            farindicativeprice = null;
            farindicativepricevalid = false;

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
                    // Fixed start just after byte 0; the long format only extends the length that
                    // is read.
                    symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET, MelletiaWireformat.SYMBOL_LENGTH + symbollengthadjustment);
                    symbolvalid = true;
                }
                return symbol;
            }
        }

        public SByte? ImbalanceType
        {
            get
            {
                if (!imbalancetypevalid)
                {
                    // The raw byte is reinterpreted as signed: 0x05 stays 5, while 0xFF becomes
                    // -1.
                    imbalancetype = (sbyte)buffer[IMBALANCETYPE_OFFSET + offsetadjustment];
                    imbalancetypevalid = true;
                }
                return imbalancetype;
            }
        }

        public long? Timestamp
        {
            get
            {
                if (!timestampvalid)
                {
                    timestamp = MelletiaWireformat.Long(buffer, TIMESTAMP_OFFSET + offsetadjustment);
                    timestampvalid = true;
                }
                return timestamp;
            }
        }

        public Double? ReferencePrice
        {
            get
            {
                if (!referencepricevalid)
                {
                    referenceprice = MelletiaWireformat.Price.Double(buffer, REFERENCEPRICE_OFFSET + offsetadjustment);
                    referencepricevalid = true;
                }
                return referenceprice;
            }
        }

        public long? Size
        {
            get
            {
                if (!sizevalid)
                {
                    size = MelletiaWireformat.Long(buffer, SIZE_OFFSET + offsetadjustment);
                    sizevalid = true;
                }
                return size;
            }
        }

        public Char? Side
        {
            get
            {
                if (!sidevalid)
                {
                    side = MelletiaWireformat.Char(buffer, SIDE_OFFSET + offsetadjustment);
                    sidevalid = true;
                }
                return side;
            }
        }

        public Int32? Pairedvolume
        {
            get
            {
                if (!pairedvolumevalid)
                {
                    pairedvolume = MelletiaWireformat.Int(buffer, PAIREDVOLUME_OFFSET + offsetadjustment);
                    pairedvolumevalid = true;
                }
                return pairedvolume;
            }
        }

        public Double? Nearindicativeprice
        {
            get
            {
                if (!nearindicativepricevalid)
                {
                    nearindicativeprice = MelletiaWireformat.Price.Double(buffer, NEARINDICATIVEPRICE_OFFSET + offsetadjustment);
                    nearindicativepricevalid = true;
                }
                return nearindicativeprice;
            }
        }

        public Double? Farindicativeprice
        {
            get
            {
                if (!farindicativepricevalid)
                {
                    farindicativeprice = MelletiaWireformat.Price.Double(buffer, FARINDICATIVEPRICE_OFFSET + offsetadjustment);
                    farindicativepricevalid = true;
                }
                return farindicativeprice;
            }
        }

        /// <summary>
        /// Short-format offsets, starting at byte 1 after the leading byte; each getter adds
        /// offsetadjustment. Changing any width here moves every later field.
        /// </summary>
        private static readonly Int32 SYMBOL_OFFSET = 1;
        private static readonly Int32 IMBALANCETYPE_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
        private static readonly Int32 TIMESTAMP_OFFSET = IMBALANCETYPE_OFFSET + 1;
        private static readonly Int32 REFERENCEPRICE_OFFSET = TIMESTAMP_OFFSET + MelletiaWireformat.LONG_LENGTH;
        private static readonly Int32 SIZE_OFFSET = REFERENCEPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        private static readonly Int32 SIDE_OFFSET = SIZE_OFFSET + MelletiaWireformat.LONG_LENGTH;
        /// <summary>
        /// The near indicative price begins 6 bytes after the start of Side, so that gap has to
        /// match the wire layout exactly.
        /// </summary>
        private static readonly Int32 NEARINDICATIVEPRICE_OFFSET = SIDE_OFFSET + 6;
        private static readonly Int32 FARINDICATIVEPRICE_OFFSET = NEARINDICATIVEPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
        /// <summary>
        /// Paired volume is the last field, placed after both indicative prices even though its
        /// getter appears earlier in the class.
        /// </summary>
        private static readonly Int32 PAIREDVOLUME_OFFSET = FARINDICATIVEPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
    }
}
