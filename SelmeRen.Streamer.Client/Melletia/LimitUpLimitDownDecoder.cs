/*
 * Decodes a limit-up/limit-down message whose symbol field can have two widths. Set asks a
 * GenericDataMessageDecoder whether the buffer is in long format. If it is, the symbol is widened
 * and every later field is shifted by LONG_SYMBOL_LENGTH_ADJUSTMENT. Each property reads its field
 * on first access and caches it until Clear or the next Set. The nested FLAGS class tests two bit
 * flags, one for the bid side and one for the ask side.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class LimitUpLimitDownDecoder
	{
		public const byte MSG_TYPE = 8;
		/// <summary>
		/// The symbol starts at byte 1, and the offsets below assume the short symbol width. The
		/// adjustment made in Set accounts for the long width.
		/// </summary>
		public static readonly int SYMBOL_OFFSET = 1;
		public static readonly int PRICE_BAND_INDICATOR_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
		public static readonly int EFFECTIVE_TIME_OFFSET = PRICE_BAND_INDICATOR_OFFSET + 1;
		public static readonly int LOWER_LIMIT_OFFSET = EFFECTIVE_TIME_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int UPPER_LIMIT_OFFSET = LOWER_LIMIT_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int LENGTH = UPPER_LIMIT_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		/// <summary>
		/// This is the expected size of a message that carries the long symbol.
		/// </summary>
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

		private readonly GenericDataMessageDecoder generic;
		private byte[] buffer;

		/// <summary>
		/// This shift is applied to every offset after the symbol. Set copies it from
		/// symbollengthadjustment.
		/// </summary>
		private int offsetadjustment;

		private int symbollengthadjustment;

		private bool symbolvalid;
		private string symbol;

		private bool pricebandindicatorvalid;
		private sbyte? pricebandindicator;

		private bool effectivetimevalid;
		private long? effectivetime;

		private bool lowerlimitvalid;
		private double? lowerlimit;

		private bool upperlimitvalid;
		private double? upperlimit;

		public LimitUpLimitDownDecoder()
		{
			generic = new GenericDataMessageDecoder();
		}

		public LimitUpLimitDownDecoder Set(byte[] buffer)
		{
			Clear();
			generic.Set(buffer);
			// In long format, the symbol length and every later offset grow by
			// LONG_SYMBOL_LENGTH_ADJUSTMENT. Otherwise both stay at the base layout.
			symbollengthadjustment = generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;
			offsetadjustment = symbollengthadjustment;
			this.buffer = buffer;
			return this;
		}

		/// <summary>
		/// Returns void, unlike the Clear methods of the other decoders here, so calls on it cannot
		/// be chained.
		/// </summary>
		public void Clear()
		{
			generic.Clear();

			symbollengthadjustment = 0;

			symbol = null;
			symbolvalid = false;
			offsetadjustment = 0;

			pricebandindicator = null;
			pricebandindicatorvalid = false;

			effectivetime = null;
			effectivetimevalid = false;

			lowerlimit = null;
			lowerlimitvalid = false;

			upperlimit = null;
			upperlimitvalid = false;
		}

		public string Symbol
		{
			get
			{
				if (!symbolvalid)
				{
					// Only the symbol's length changes with the format, because its start is fixed
					// at byte 1.
					symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET,
						MelletiaWireformat.SYMBOL_LENGTH + symbollengthadjustment);
					symbolvalid = true;
				}
				return symbol;
			}
		}


		public sbyte? PriceBandIndicator
		{
			get
			{
				if (!pricebandindicatorvalid)
				{
					// The raw byte is cast to sbyte, so values from 128 to 255 come out negative.
					// For example, 0xFF gives -1.
					pricebandindicator =
						(sbyte)buffer[PRICE_BAND_INDICATOR_OFFSET + offsetadjustment];

					pricebandindicatorvalid = true;
				}
				return pricebandindicator;
			}
		}

		public long? EffectiveTime
		{
			get
			{
				if (!effectivetimevalid)
				{
					effectivetime =
						MelletiaWireformat.Long(buffer, EFFECTIVE_TIME_OFFSET + offsetadjustment);

					effectivetimevalid = true;
				}
				return effectivetime;
			}
		}


		public double? LowerLimit
		{
			get
			{
				if (!lowerlimitvalid)
				{
					lowerlimit =
						MelletiaWireformat.Price.Double(buffer, LOWER_LIMIT_OFFSET + offsetadjustment);

					lowerlimitvalid = true;
				}
				return lowerlimit;
			}
		}

		public double? UpperLimit
		{
			get
			{
				if (!upperlimitvalid)
				{
					upperlimit =
						MelletiaWireformat.Price.Double(buffer, UPPER_LIMIT_OFFSET + offsetadjustment);

					upperlimitvalid = true;
				}
				return upperlimit;
			}
		}

		/// <summary>
		/// These are bit masks over a flags integer. The two bits are independent, so a value of 3
		/// sets both.
		/// </summary>
		public static class FLAGS
		{
			public static int BID_NOT_EXECUTABLE = 0x01;
			public static int ASK_NOT_EXECUTABLE = 0x02;

			/// <summary>
			/// A null flags value means neither side is flagged, so the method returns false.
			/// </summary>
			public static bool IsBidNotExecutable(int? flags)
			{
				if (!flags.HasValue)
				{
					return false;
				}

				// The masked value is nonzero only when the bit is set. For example, flags 2 gives
				// 2 & 1 = 0, so the result is false.
				var result = flags & BID_NOT_EXECUTABLE;
				return result > 0;
			}

			public static bool IsAskNotExecutable(int? flags)
			{
				if (!flags.HasValue)
				{
					return false;
				}

				// With flags 3, 3 & 2 = 2, which is greater than 0, so the result is true.
				var result = flags & ASK_NOT_EXECUTABLE;
				return result > 0;
			}
		}
	}
}
