/*
 * Decodes book-order messages (type 6), which start with a symbol key followed by Mmid, order id,
 * side, price, size, display flag, last update, flags and change type. Set passes the buffer to
 * the symbol key decoder and records two shifts. The key's LengthAdjustment moves every later
 * field, while the order id's extra long-format width moves only the fields after the order id.
 * Each property decodes its field at first read and caches it until Clear or the next Set, so Set
 * must come before any read.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class BookOrderDecoder
	{
		public const byte MSG_TYPE = 6;

		public static readonly int MMID_OFFSET = SymbolKeyDecoder.LENGTH;
		public static readonly int ORDERID_OFFSET = MMID_OFFSET + MelletiaWireformat.MMID_LENGTH;
		public static readonly int SIDE_OFFSET = ORDERID_OFFSET + MelletiaWireformat.ORDERID_LENGTH;
		public static readonly int PRICE_OFFSET = SIDE_OFFSET + MelletiaWireformat.BYTE_LENGTH;
		public static readonly int SIZE_OFFSET = PRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int DISPLAY_OFFSET = SIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int LASTUPDATE_OFFSET = DISPLAY_OFFSET + MelletiaWireformat.BYTE_LENGTH;
		public static readonly int FLAGS_OFFSET = LASTUPDATE_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int CHANGE_TYPE_OFFSET = FLAGS_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int LENGTH = CHANGE_TYPE_OFFSET + MelletiaWireformat.INT_LENGTH;
		/// <summary>
		/// Long-format size adds the extra symbol width and the extra order id width to the base
		/// length.
		/// </summary>
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT + MelletiaWireformat.LONG_ORDERID_LENGTH_ADJUSTMENT;

		private readonly SymbolKeyDecoder symbolkey;
		private byte[] buffer;
		private int offsetadjustment;
		private int orderidlengthadjustment;

		private Boolean mmidvalid;
		private String mmid;
		private Boolean orderidvalid;
		private String orderid;
		private Boolean ordersidevalid;
		private char? orderside;
		private Boolean pricevalid;
		private double? price;
		private Boolean sizevalid;
		private int? size;
		private Boolean isdisplayvalid;
		private Boolean? isdisplay;
		private Boolean lastupdatevalid;
		private long? lastupdate;
		private Boolean flagsvalid;
		private int? flags;
		private Boolean orderreferencevalid;
		private String orderreference;
		private Boolean orderchangetypevalid;
		private char? orderchangetype;

		public BookOrderDecoder()
		{
			symbolkey = new SymbolKeyDecoder();
		}

		public BookOrderDecoder Set(byte[] buffer)
		{
			Clear();

			symbolkey.Set(buffer);

			// Example of the two shifts: Mmid sits between the key and the order id, so it adds
			// only offsetadjustment, whereas Price adds both offsetadjustment and
			// orderidlengthadjustment because it follows the widened order id.
			offsetadjustment = symbolkey.LengthAdjustment;
			orderidlengthadjustment = SymbolKey.Generic.IsLongFormat ? MelletiaWireformat.LONG_ORDERID_LENGTH_ADJUSTMENT : 0;

			this.buffer = buffer;

			return this;
		}

		public BookOrderDecoder Clear()
		{
			symbolkey.Clear();

			offsetadjustment = 0;
			orderidlengthadjustment = 0;

			mmidvalid = false;
			mmid = null;
			orderidvalid = false;
			orderid = null;
			ordersidevalid = false;
			orderside = null;
			pricevalid = false;
			price = null;
			sizevalid = false;
			size = null;
			isdisplayvalid = false;
			isdisplay = null;
			lastupdatevalid = false;
			lastupdate = null;
			flagsvalid = false;
			flags = null;
			orderchangetype = null;
			orderchangetypevalid = false;
			orderreferencevalid = false;
			orderreference = null;

			buffer = null;

			return this;
		}

		public SymbolKeyDecoder SymbolKey
		{
			get { return symbolkey; }
		}

		public String Mmid
		{
			get
			{
				if (!mmidvalid)
				{
					mmid = MelletiaWireformat.String(buffer, MMID_OFFSET + offsetadjustment, MelletiaWireformat.MMID_LENGTH);
					mmidvalid = true;
				}
				return mmid;
			}
		}

		public String OrderId
		{
			get
			{
				if (!orderidvalid)
				{
					// The order id starts after Mmid, so only the key shift moves its start, while
					// the format decides its width.
					orderid = MelletiaWireformat.String(buffer, ORDERID_OFFSET + offsetadjustment, MelletiaWireformat.ORDERID_LENGTH + orderidlengthadjustment);
					orderidvalid = true;
				}
				return orderid;
			}
		}

		public char? OrderSide
		{
			get
			{
				if (!ordersidevalid)
				{
					orderside = MelletiaWireformat.Char(buffer, SIDE_OFFSET + offsetadjustment + orderidlengthadjustment);
					ordersidevalid = true;
				}
				return orderside;
			}
		}

		public double? Price
		{
			get
			{
				if (!pricevalid)
				{
					// Price goes through the wire format's price decoding, not a raw double read.
					price = MelletiaWireformat.Price.Double(buffer, PRICE_OFFSET + offsetadjustment + orderidlengthadjustment);
					pricevalid = true;
				}
				return price;
			}
		}

		public int? Size
		{
			get
			{
				if (!sizevalid)
				{
					size = MelletiaWireformat.Int(buffer, SIZE_OFFSET + offsetadjustment + orderidlengthadjustment);
					sizevalid = true;
				}
				return size;
			}
		}

		public bool? IsDisplay
		{
			get
			{
				if (!isdisplayvalid)
				{
					// The byte is read as signed, so only 1 to 127 give true; 0 and any byte of
					// 128 or more (255, for example, reads as -1) give false.
					isdisplay = (sbyte)buffer[DISPLAY_OFFSET + offsetadjustment + orderidlengthadjustment] > 0;
					isdisplayvalid = true;
				}
				return isdisplay;
			}
		}

		public long? LastUpdate
		{
			get
			{
				if (!lastupdatevalid)
				{
					lastupdate = MelletiaWireformat.Long(buffer, LASTUPDATE_OFFSET + offsetadjustment + orderidlengthadjustment);
					lastupdatevalid = true;
				}
				return lastupdate;
			}
		}

		public int? Flags
		{
			get
			{
				if (!flagsvalid)
				{
					flags = MelletiaWireformat.Int(buffer, FLAGS_OFFSET + offsetadjustment + orderidlengthadjustment);
					flagsvalid = true;
				}
				return flags;
			}
		}

		public String OrderReference()
		{
			if (!orderreferencevalid)
			{
				// Reads the OrderId and Mmid properties, so their caches are filled as a side
				// effect; the combined reference is cached as well.
				orderreference = MelletiaWireformat.OrderReference.Get(SymbolKey.Excode, OrderId, Mmid);
				orderreferencevalid = true;
			}
			return orderreference;
		}

		public char? OrderChangeType
		{
			get
			{
				if (!orderchangetypevalid)
				{
					// Reads one character at the start of the change-type field, shifted like
					// every other field after the order id.
					orderchangetype = MelletiaWireformat.Char(buffer, CHANGE_TYPE_OFFSET + offsetadjustment + orderidlengthadjustment);
					orderchangetypevalid = true;
				}
				return orderchangetype;
			}
		}
	}
}
