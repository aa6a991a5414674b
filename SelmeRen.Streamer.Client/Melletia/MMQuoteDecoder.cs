/*
 * Decodes a market-maker quote message: a symbol key parsed by SymbolKeyDecoder, followed by
 * fixed-layout bid and ask prices, sizes, changes, conditions and a market-maker id. Set resets
 * all caches and lets the symbol-key decoder parse the buffer. It then takes that decoder's
 * LengthAdjustment as the shift for every later field, so a longer key moves the rest of the
 * layout. Each property reads its field lazily and caches it with a paired flag until Clear or the
 * next Set. The two sizes are decoded from a value field plus a type byte stored near the end of
 * the message.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class MMQuoteDecoder
	{
		public const byte MSG_TYPE = 16;
		/// <summary>
		/// Fields start right after the symbol key's base length, and offsetadjustment covers a
		/// longer key.
		/// </summary>
		public static readonly int BIDPRICE_OFFSET = SymbolKeyDecoder.LENGTH;
		public static readonly int BIDSIZE_OFFSET = BIDPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int ASKPRICE_OFFSET = BIDSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int ASKSIZE_OFFSET = ASKPRICE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int MMID_OFFSET = ASKSIZE_OFFSET + MelletiaWireformat.INT_LENGTH;
		/// <summary>
		/// The indicator is one byte, so the bid change follows it directly.
		/// </summary>
		public static readonly int INDICATOR_OFFSET = MMID_OFFSET + MelletiaWireformat.MMID_LENGTH;
		public static readonly int BIDCHANGE_OFFSET = INDICATOR_OFFSET + 1;
		public static readonly int ASKCHANGE_OFFSET = BIDCHANGE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int SHARESPERSIZEUNIT_OFFSET = ASKCHANGE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		/// <summary>
		/// Conditions and size types take one byte each, in this order: bid condition, ask
		/// condition, bid size type, ask size type.
		/// </summary>
		public static readonly int BIDCONDITION_OFFSET = SHARESPERSIZEUNIT_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int ASKCONDITION_OFFSET = BIDCONDITION_OFFSET + 1;
		public static readonly int BIDSIZETYPE_OFFSET = ASKCONDITION_OFFSET + 1;
		public static readonly int ASKSIZETYPE_OFFSET = BIDSIZETYPE_OFFSET + 1;
		/// <summary>
		/// The message ends after the ask size-type byte. LONG_LENGTH adds the long-symbol
		/// adjustment.
		/// </summary>
		public static readonly int LENGTH = ASKSIZETYPE_OFFSET + 1;
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

		private readonly SymbolKeyDecoder symbolkey;
		private byte[] buffer;


		/// <summary>
		/// Set copies this from the symbol-key decoder's LengthAdjustment, and Clear resets it to
		/// 0.
		/// </summary>
		private int offsetadjustment;

		private bool bidpricevalid;
		private double? bidprice;

		private bool bidsizevalid;
		private double? bidsize;

		private bool askpricevalid;
		private double? askprice;

		private bool asksizevalid;
		private double? asksize;

		private bool mmidvalid;
		private string mmid;

		private bool indicatorvalid;
		private char? indicator;

		private bool bidchangevalid;
		private double? bidchange;

		private bool askchangevalid;
		private double? askchange;

		private bool sharespersizeunitvalid;
		private int? sharespersizeunit;

		private bool bidconditionvalid;
		private char? bidcondition;

		private bool askconditionvalid;
		private char? askcondition;

		public MMQuoteDecoder()
		{
			symbolkey = new SymbolKeyDecoder();
		}

		public MMQuoteDecoder Set(byte[] buffer)
		{
			// Clear runs first because it nulls buffer and zeroes the adjustment. The adjustment
			// must be read after symbolkey.Set, since it comes from the key that call parses.
			Clear();
			symbolkey.Set(buffer);
			offsetadjustment = symbolkey.LengthAdjustment;
			this.buffer = buffer;
			return this;
		}

		public MMQuoteDecoder Clear()
		{
			symbolkey.Clear();

			offsetadjustment = 0;

			bidpricevalid = false;
			bidprice = null;

			bidsizevalid = false;
			bidsize = null;

			askpricevalid = false;
			askprice = null;

			asksizevalid = false;
			asksize = null;

			mmidvalid = false;
			mmid = null;

			indicatorvalid = false;
			indicator = null;

			bidchangevalid = false;
			bidchange = null;

			askchangevalid = false;
			askchange = null;

			sharespersizeunitvalid = false;
			sharespersizeunit = null;

			bidconditionvalid = false;
			bidcondition = null;

			askconditionvalid = false;
			askcondition = null;

			buffer = null;

			return this;
		}
		public SymbolKeyDecoder SymbolKey { get { return symbolkey; } }

		public double? BidPrice
		{
			get
			{
				if (!bidpricevalid)
				{
					// Prices are read at their base offset plus the key's length adjustment.
					bidprice = MelletiaWireformat.Price.Double(buffer, BIDPRICE_OFFSET + offsetadjustment);
					bidpricevalid = true;
				}
				return bidprice;
			}
		}

		public double? BidSize
		{
			get
			{
				if (!bidsizevalid)
				{
					// Bid size needs two offsets: one for the size value and one for the bid
					// size-type byte, which QMDecimal.Double takes alongside the value.
					bidsize =
						MelletiaWireformat.QMDecimal.Double(buffer, BIDSIZE_OFFSET + offsetadjustment,
							BIDSIZETYPE_OFFSET + offsetadjustment);
					bidsizevalid = true;
				}
				return bidsize;
			}
		}

		public double? AskPrice
		{
			get
			{
				if (!askpricevalid)
				{
					askprice = MelletiaWireformat.Price.Double(buffer, ASKPRICE_OFFSET + offsetadjustment);
					askpricevalid = true;
				}
				return askprice;
			}
		}

		public double? AskSize
		{
			get
			{
				if (!asksizevalid)
				{
					// This uses the ask size-type byte, not the bid one. Swapping them would
					// decode one side's size with the other side's type.
					asksize =
						MelletiaWireformat.QMDecimal.Double(buffer, ASKSIZE_OFFSET + offsetadjustment,
							ASKSIZETYPE_OFFSET + offsetadjustment);
					asksizevalid = true;
				}
				return asksize;
			}
		}

		public string Mmid
		{
			get
			{
				if (!mmidvalid)
				{
					// The market-maker id has the fixed width MMID_LENGTH whatever the symbol
					// width, so only its offset shifts.
					mmid =
						MelletiaWireformat.String(buffer, MMID_OFFSET + offsetadjustment,
							MelletiaWireformat.MMID_LENGTH);
					mmidvalid = true;
				}
				return mmid;
			}
		}

		public char? Indicator
		{
			get
			{
				if (!indicatorvalid)
				{
					// The indicator is a single character.
					indicator = MelletiaWireformat.Char(buffer, INDICATOR_OFFSET + offsetadjustment);
					indicatorvalid = true;
				}
				return indicator;
			}
		}

		public double? BidChange
		{
			get
			{
				if (!bidchangevalid)
				{
					// Bid and ask changes are decoded as prices, just like the bid and ask prices.
					bidchange = MelletiaWireformat.Price.Double(buffer, BIDCHANGE_OFFSET + offsetadjustment);
					bidchangevalid = true;
				}
				return bidchange;
			}
		}

		public double? AskChange
		{
			get
			{
				if (!askchangevalid)
				{
					askchange = MelletiaWireformat.Price.Double(buffer, ASKCHANGE_OFFSET + offsetadjustment);
					askchangevalid = true;
				}
				return askchange;
			}
		}

		public int? SharesPerSizeUnit
		{
			get
			{
				if (!sharespersizeunitvalid)
				{
					// This is read as a plain integer, with no type byte, unlike the sizes.
					sharespersizeunit = MelletiaWireformat.Int(buffer,
						SHARESPERSIZEUNIT_OFFSET + offsetadjustment);
					sharespersizeunitvalid = true;
				}
				return sharespersizeunit;
			}
		}

		public char? BidCondition
		{
			get
			{
				if (!bidconditionvalid)
				{
					// Each condition is a single character. The bid condition comes immediately
					// before the ask condition.
					bidcondition = MelletiaWireformat.Char(buffer, BIDCONDITION_OFFSET + offsetadjustment);
					bidconditionvalid = true;
				}
				return bidcondition;
			}
		}

		public char? AskCondition
		{
			get
			{
				if (!askconditionvalid)
				{
					askcondition =
						MelletiaWireformat.Char(buffer, ASKCONDITION_OFFSET + offsetadjustment);
					askconditionvalid = true;
				}
				return askcondition;
			}
		}
	}
}
