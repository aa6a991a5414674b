/*
 * Decodes derivative-info messages (type 38). Right after the one-byte generic header come symbol,
 * root symbol, expiration, open interest, delivery, contract size, call/put indicator and minimum
 * tick size. Both symbols widen in long format, so Set derives one adjustment per symbol from the
 * generic decoder, and each field after them adds both. Fields are decoded at first read and
 * cached until Clear or the next Set, and Set must run before any property is read.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class DerivativeInfoDecoder
	{
		public const byte MSG_TYPE = 38; // 0x26

		/// <summary>
		/// Layout begins right after the generic header byte; each offset adds the preceding
		/// field's fixed width.
		/// </summary>
		public static readonly int SYMBOL_OFFSET = GenericDataMessageDecoder.LENGTH;
		public static readonly int ROOTSYMBOL_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
		public static readonly int EXPIRATION_OFFSET = ROOTSYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
		public static readonly int OPENINTEREST_OFFSET = EXPIRATION_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int DELIVERY_OFFSET = OPENINTEREST_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int CONTRACTSIZE_OFFSET = DELIVERY_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int CALLPUTINDICATOR_OFFSET = CONTRACTSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int MINTICKSIZE_OFFSET = CALLPUTINDICATOR_OFFSET + MelletiaWireformat.BYTE_LENGTH;
		public static readonly int LENGTH = MINTICKSIZE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		/// <summary>
		/// The symbol adjustment is added twice because two symbol fields each grow by it in long
		/// format.
		/// </summary>
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

		private readonly GenericDataMessageDecoder generic;
		private byte[] buffer;

		private int symbollengthadjustment;
		private int rootsymbollengthadjustment;

		private Boolean symbolvalid;
		private String symbol;
		private Boolean rootsymbolvalid;
		private String rootsymbol;

		private Boolean expirationvalid;
		private long? expiration;
		private Boolean openinterestvalid;
		private long? openinterest;
		private Boolean deliveryvalid;
		private long? delivery;
		private Boolean contractsizevalid;
		private int? contractsize;
		private Boolean callputindicatorvalid;
		private char? callputindicator;
		private Boolean minticksizevalid;
		private double? minticksize;

		public DerivativeInfoDecoder()
		{
			generic = new GenericDataMessageDecoder();
		}

		public DerivativeInfoDecoder Set(byte[] buffer)
		{
			Clear();

			// The generic decoder must receive the buffer first, since IsLongFormat reads its
			// header byte to choose the adjustments below.
			generic.Set(buffer);

			// for long format, everything following is offset by a fix ammount
			symbollengthadjustment = generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;
			// The root symbol gets its own adjustment, equal to the symbol's; RootSymbol uses it
			// for width, and later fields add it to their offset.
			rootsymbollengthadjustment = generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;

			this.buffer = buffer;

			return this;
		}

		public DerivativeInfoDecoder Clear()
		{
			generic.Clear();
			symbollengthadjustment = 0;
			rootsymbollengthadjustment = 0;

			symbolvalid = false;
			symbol = null;
			rootsymbolvalid = false;
			rootsymbol = null;
			expirationvalid = false;
			expiration = null;
			openinterestvalid = false;
			openinterest = null;
			deliveryvalid = false;
			delivery = null;
			contractsizevalid = false;
			contractsize = null;
			callputindicatorvalid = false;
			callputindicator = null;
			minticksizevalid = false;
			minticksize = null;

			return this;
		}

		public GenericDataMessageDecoder Generic
		{
			get { return generic; }
		}

		public String Symbol
		{
			get
			{
				if (!symbolvalid)
				{
					symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET, MelletiaWireformat.SYMBOL_LENGTH + symbollengthadjustment);
					symbolvalid = true;
				}
				return symbol;
			}
		}

		public String RootSymbol
		{
			get
			{
				if (!rootsymbolvalid)
				{
					// In long format RootSymbol starts one symbol adjustment past
					// ROOTSYMBOL_OFFSET because the symbol before it is wider, and it reads
					// SYMBOL_LENGTH plus its own adjustment in bytes.
					rootsymbol = MelletiaWireformat.String(buffer, ROOTSYMBOL_OFFSET + symbollengthadjustment, MelletiaWireformat.SYMBOL_LENGTH + rootsymbollengthadjustment);
					rootsymbolvalid = true;
				}
				return rootsymbol;
			}
		}

		public long? Expiration
		{
			get
			{
				if (!expirationvalid)
				{
					// Expiration and every field after it sit past both symbols, so their offsets
					// add both adjustments; in short format both are zero and the static offsets
					// apply unchanged.
					expiration = MelletiaWireformat.Long(buffer, EXPIRATION_OFFSET + symbollengthadjustment + rootsymbollengthadjustment);
					expirationvalid = true;
				}
				return expiration;
			}
		}

		public long? OpenInterest
		{
			get
			{
				if (!openinterestvalid)
				{
					openinterest = MelletiaWireformat.Long(buffer, OPENINTEREST_OFFSET + symbollengthadjustment + rootsymbollengthadjustment);
					openinterestvalid = true;
				}
				return openinterest;
			}
		}

		public long? Delivery
		{
			get
			{
				if (!deliveryvalid)
				{
					delivery = MelletiaWireformat.Long(buffer, DELIVERY_OFFSET + symbollengthadjustment + rootsymbollengthadjustment);
					deliveryvalid = true;
				}
				return delivery;
			}
		}

		public int? ContractSize
		{
			get
			{
				if (!contractsizevalid)
				{
					contractsize = MelletiaWireformat.Int(buffer, CONTRACTSIZE_OFFSET + symbollengthadjustment + rootsymbollengthadjustment);
					contractsizevalid = true;
				}
				return contractsize;
			}
		}

		public char? CallPutIndicator
		{
			get
			{
				if (!callputindicatorvalid)
				{
					// Read as a single character from a one-byte field.
					callputindicator = MelletiaWireformat.Char(buffer, CALLPUTINDICATOR_OFFSET + symbollengthadjustment + rootsymbollengthadjustment);
					callputindicatorvalid = true;
				}
				return callputindicator;
			}
		}

		public double? MinTickSize
		{
			get
			{
				if (!minticksizevalid)
				{
					// Tick size uses the wire format's price decoding, the same routine
					// BookOrderDecoder uses for order prices.
					minticksize = MelletiaWireformat.Price.Double(buffer, MINTICKSIZE_OFFSET + symbollengthadjustment + rootsymbollengthadjustment);
					minticksizevalid = true;
				}
				return minticksize;
			}
		}
	}
}
