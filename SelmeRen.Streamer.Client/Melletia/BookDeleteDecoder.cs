/*
 * Decodes book-delete messages (type 4), which begin with an order key, reading fields lazily from
 * the buffer given to Set and caching each one until Clear or the next Set. The order key decoder
 * parses the leading key and reports a LengthAdjustment, which every later field adds to its
 * offset. OrderReference combines the key's Excode and OrderId with the decoded Mmid.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class BookDeleteDecoder
	{
		public const byte MSG_TYPE = 4;

		private OrderKeyDecoder orderkey;

		public static readonly int ORDERSIDE_OFFSET = OrderKeyDecoder.LENGTH;
		public static readonly int DELETETYPE_OFFSET = ORDERSIDE_OFFSET + MelletiaWireformat.BYTE_LENGTH;
		public static readonly int MMID_OFFSET = DELETETYPE_OFFSET + MelletiaWireformat.BYTE_LENGTH;
		public static readonly int SYMBOL_OFFSET = MMID_OFFSET + MelletiaWireformat.MMID_LENGTH;
		public static readonly int LENGTH = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
		/// <summary>
		/// Size of a long-format message: the base length plus the extra symbol width and the extra
		/// order id width.
		/// </summary>
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT + MelletiaWireformat.LONG_ORDERID_LENGTH_ADJUSTMENT;

		private byte[] buffer;
		private int offsetadjustment;
		private int symbollengthadjustment;

		private Boolean symbolvalid;
		private String symbol;
		private Boolean mmidvalid;
		private String mmid;

		private Boolean ordersidevalid;
		private char? orderside;
		private Boolean deletetypevalid;
		private sbyte? deletetype;
		private Boolean orderreferencevalid;
		private String orderreference;

		public BookDeleteDecoder()
		{
			orderkey = new OrderKeyDecoder();
		}

		public BookDeleteDecoder Set(byte[] buffer)
		{
			Clear();

			orderkey.Set(buffer);

			// Every field after the order key moves by the key's adjustment. The symbol's own
			// extra width only changes how many bytes Symbol reads; the symbol is the last field,
			// so nothing else shifts by it.
			offsetadjustment = orderkey.LengthAdjustment;
			symbollengthadjustment = OrderKey.Generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;

			this.buffer = buffer;

			return this;
		}

		public BookDeleteDecoder Clear()
		{
			orderkey.Clear();

			offsetadjustment = 0;
			symbollengthadjustment = 0;

			ordersidevalid = false;
			orderside = null;
			deletetypevalid = false;
			deletetype = null;
			deletetypevalid = false;
			deletetype = null;
			mmidvalid = false;
			mmid = null;
			symbolvalid = false;
			symbol = null;
			orderreferencevalid = false;
			orderreference = null;

			buffer = null;

			return this;
		}

		public OrderKeyDecoder OrderKey
		{
			get { return orderkey; }
		}

		[Obsolete]
		public char? OrderSide
		{
			get
			{
				if (!ordersidevalid)
				{
					orderside = MelletiaWireformat.Char(buffer, ORDERSIDE_OFFSET + offsetadjustment);
					ordersidevalid = true;
				}
				return orderside;
			}
		}

		[Obsolete]
		public sbyte? DeleteType
		{
			get
			{
				if (!deletetypevalid)
				{
					deletetype = (sbyte) buffer[DELETETYPE_OFFSET + offsetadjustment];
					deletetypevalid = true;
				}
				return deletetype;
			}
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

		public String Symbol
		{
			get
			{
				if (!symbolvalid)
				{
					symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET + offsetadjustment, MelletiaWireformat.SYMBOL_LENGTH + symbollengthadjustment);
					symbolvalid = true;
				}
				return symbol;
			}
		}

		/// <summary>
		/// Reads Mmid through its property, so calling this also fills that cache; the combined
		/// value is cached too, so the join runs once per message.
		/// </summary>
		public String OrderReference()
		{
			if (!orderreferencevalid)
			{
				orderreference = MelletiaWireformat.OrderReference.Get(OrderKey.Excode, OrderKey.OrderId, Mmid);
				orderreferencevalid = true;
			}
			return orderreference;
		}
	}
}
