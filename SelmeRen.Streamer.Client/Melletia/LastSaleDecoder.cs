/*
 * Decodes a last-sale message from a raw byte buffer, with each field exposed through a property
 * that reads it from a fixed offset on first access and caches it until the decoder is reset. Set
 * clears every cache and hands the buffer to a GenericDataMessageDecoder, which is exposed as
 * Generic. It also keeps its own reference to the buffer, and the getters read from that
 * reference. Change and PercentageChange are computed from Last and PrevClose instead of being
 * read from the buffer. An instance can be reused by calling Set for each message.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class LastSaleDecoder
	{
		public const byte MSG_TYPE = 104;
		/// <summary>
		/// Each offset is the previous offset plus that field's width, so byte 0 is not read here.
		/// Static readonly initializers run in textual order, so moving one above the field it
		/// depends on would make it read 0.
		/// </summary>
		public static readonly int TIMESTAMP_OFFSET = 1;
		public static readonly int SYMBOL_OFFSET = TIMESTAMP_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int LAST_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.LONG_SYMBOL_LENGTH;
		public static readonly int PREV_CLOSE_OFFSET = LAST_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int VOLUME_OFFSET = PREV_CLOSE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int TICK_OFFSET = VOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
		/// <summary>
		/// The tick takes one byte, so the exchange code starts right after it.
		/// </summary>
		public static readonly int LASTTRADE_EXCODE_OFFSET = TICK_OFFSET + 1;
		public static readonly int VOLUMETYPE_OFFSET = LASTTRADE_EXCODE_OFFSET + MelletiaWireformat.EXCODE_LENGTH;
		/// <summary>
		/// LENGTH ends after the one-byte volume type. LONG_LENGTH adds the long-symbol adjustment.
		/// </summary>
		public static readonly int LENGTH = VOLUMETYPE_OFFSET + 1;
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

		private readonly GenericDataMessageDecoder generic;
		private byte[] buffer;

		/// <summary>
		/// This value is added to every offset after the symbol. Only Clear assigns it, setting it
		/// to 0, so those fields are read at their base offsets.
		/// </summary>
		private int offsetadjustment;


		/// <summary>
		/// Each value has a paired flag, and the flag, not a null value, records whether the field
		/// has been read. A field that decodes to null is therefore still cached.
		/// </summary>
		private bool symbolvalid;
		private string symbol;

		private bool timestampvalid;
		private long? timestamp;

		private bool lastvalid;
		private double? last;

		private bool prevclosevalid;
		private double? prevclose;

		private bool accumulatedvolumevalid;
		private double? accumulatedvolume;

		private bool changevalid;
		private double? change;

		private bool percentagechangevalid;
		private float? percentagechange;

		private bool tickvalid;
		private char? tick;

		private bool lasttradeexcodevalid;
		private string lasttradeexcode;

		public LastSaleDecoder()
		{
			generic = new GenericDataMessageDecoder();
		}

		public LastSaleDecoder Set(byte[] buffer)
		{
			// Clear must run before the buffer is stored, because Clear sets buffer to null.
			Clear();
			generic.Set(buffer);
			this.buffer = buffer;
			return this;
		}

		public LastSaleDecoder Clear()
		{
			generic.Clear();
			timestampvalid = false;
			timestamp = null;

			symbolvalid = false;
			symbol = null;
			offsetadjustment = 0;

			lastvalid = false;
			last = null;

			prevclosevalid = false;
			prevclose = null;

			accumulatedvolumevalid = false;
			accumulatedvolume = null;

			changevalid = false;
			change = null;

			percentagechangevalid = false;
			percentagechange = null;

			buffer = null;

			tick = null;
			tickvalid = false;

			lasttradeexcode = null;
			lasttradeexcodevalid = false;

			return this;
		}

		public GenericDataMessageDecoder Generic { get { return generic; } }


		public string Symbol
		{
			get
			{
				if (!symbolvalid)
				{
					// The symbol sits at a fixed offset and is always read at the long symbol
					// width, so offsetadjustment does not apply to it.
					symbol = MelletiaWireformat.String(buffer, SYMBOL_OFFSET,
						MelletiaWireformat.LONG_SYMBOL_LENGTH);
					symbolvalid = true;
				}
				return symbol;
			}
		}

		public long? Timestamp
		{
			get
			{
				if (!timestampvalid)
				{
					timestamp = MelletiaWireformat.Long(buffer, TIMESTAMP_OFFSET);

					timestampvalid = true;
				}
				return timestamp;
			}
		}


		public double? Last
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



		public double? PrevClose
		{
			get
			{
				if (!prevclosevalid)
				{
					prevclose =
						MelletiaWireformat.Price.Double(buffer, PREV_CLOSE_OFFSET + offsetadjustment);
					prevclosevalid = true;
				}
				return prevclose;
			}
		}

		public double? AccumulatedVolume
		{
			get
			{
				if (!accumulatedvolumevalid)
				{
					// Volume is decoded from the long field together with the volume-type byte at
					// the end of the message.
					accumulatedvolume =
						MelletiaWireformat.QMLongDecimal.Double(buffer, VOLUME_OFFSET + offsetadjustment,
							VOLUMETYPE_OFFSET + offsetadjustment);
					accumulatedvolumevalid = true;
				}
				return accumulatedvolume;
			}
		}

		public double? Change()
		{
			// The result is cached only once both inputs have values. If either is null,
			// changevalid stays false, null is returned, and the check repeats on the next call.
			// Example: Last 10.5 and PrevClose 10 give 0.5.
			if (!changevalid)
			{
				if (Last.HasValue && PrevClose.HasValue)
				{
					change = Last - PrevClose;
					changevalid = true;
				}
			}

			return change;
		}

		public float? PercentageChange()
		{
			if (!percentagechangevalid)
			{
				// A zero or negative previous close is skipped so it is never divided by, and the
				// result stays null. Example: Last 10.5 and PrevClose 10 give 0.5 / 10 = 0.05,
				// times 100 = 5.0, stored as a float.
				if (Last.HasValue && PrevClose.HasValue && PrevClose.Value > 0)
				{
					double? change = Last.Value - PrevClose.Value;
					double? rate = change / PrevClose.Value;
					double? percent = rate * 100.0;

					percentagechange = (float)percent.Value;
					percentagechangevalid = true;
				}
			}


			return percentagechange;
		}
		public char? Tick {
			get {
				if (!tickvalid) {
					// The tick is a single character read at its shifted offset.
					tick =
						MelletiaWireformat.Char(buffer, TICK_OFFSET + offsetadjustment);
					tickvalid = true;
				}
				return tick;
			}
		}
		public string LastTradeExcode {
			get {
				if (!lasttradeexcodevalid) {
					// The exchange code has a fixed width, EXCODE_LENGTH, and only its offset
					// moves with offsetadjustment.
					lasttradeexcode =
						MelletiaWireformat.String(buffer, LASTTRADE_EXCODE_OFFSET + offsetadjustment,
							MelletiaWireformat.EXCODE_LENGTH);
					lasttradeexcodevalid = true;
				}
				return lasttradeexcode;
			}
		}
	}
}
