/*
 * Decodes alert messages (type 102) from a raw byte buffer on demand. Set stores the buffer and
 * learns from the generic header decoder whether the message is in long format. Each property
 * decodes its own field at a fixed offset the first time it is read, then caches it. The symbol is
 * the only field whose width depends on the format, so fields laid out after it move by that same
 * amount. Set must run before any property is read, and Clear drops the buffer and every cached
 * value so one instance can be reused.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class AlertDecoder
	{
		public const byte MSG_TYPE = 102;

		/// <summary>
		/// Offsets are cumulative: each field starts where the previous field's fixed width ends,
		/// in the order timestamp, symbol, instrument type, alert id, trigger value.
		/// </summary>
		private static readonly int TIMESTAMP_OFFSET = 9;
		private static readonly int SYMBOL_OFFSET = TIMESTAMP_OFFSET + MelletiaWireformat.LONG_LENGTH;
		private static readonly int INSTRUMENTTYPE_OFFSET = SYMBOL_OFFSET + MelletiaWireformat.SYMBOL_LENGTH;
		private static readonly int ALERTID_OFFSET = INSTRUMENTTYPE_OFFSET + MelletiaWireformat.BYTE_LENGTH;
		private static readonly int TRIGGERVALUE_OFFSET = ALERTID_OFFSET + MelletiaWireformat.LONG_LENGTH;

		public static readonly int LENGTH = TRIGGERVALUE_OFFSET + MelletiaWireformat.DOUBLE_LENGTH;

		private readonly GenericDataMessageDecoder generic;
		private byte[] buffer;

		private int symbollengthadjustment;
		private int offsetadjustment;

		private Boolean symbolvalid;
		private String symbol;
		private Boolean timestampvalid;
		private long? timestamp;

		private Boolean instrumenttypevalid;
		private sbyte? instrumenttype;
		private Boolean alertidvalid;
		private long? alertid;
		private Boolean triggervaluevalid;
		private double? triggervalue;

		public AlertDecoder()
		{
			generic = new GenericDataMessageDecoder();
		}

		public AlertDecoder Set(byte[] buffer)
		{
			Clear();

			generic.Set(buffer);

			// for long format, everything following is offset by a fix ammount
			symbollengthadjustment = generic.IsLongFormat ? MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT : 0;
			// Timestamp lies before the symbol and the symbol itself starts at a fixed spot, so
			// neither moves; instrument type, alert id and trigger value all follow the widened
			// symbol and shift by exactly its extra width.
			offsetadjustment = symbollengthadjustment;

			this.buffer = buffer;

			return this;
		}

		public AlertDecoder Clear()
		{
			generic.Clear();
			buffer = null;
			symbollengthadjustment = 0;
			offsetadjustment = 0;

			symbol = null;
			symbolvalid = false;
			timestampvalid = false;
			timestamp = null;
			instrumenttypevalid = false;
			instrumenttype = null;
			alertidvalid = false;
			alertid = null;
			triggervaluevalid = false;
			triggervalue = null;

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

		public sbyte? InstrumentType
		{
			get
			{
				if (!instrumenttypevalid)
				{
					// The unchecked cast keeps the bit pattern, so a byte of 200 becomes -56
					// instead of throwing.
					instrumenttype = unchecked((sbyte)buffer[INSTRUMENTTYPE_OFFSET + offsetadjustment]);
					instrumenttypevalid = true;
				}
				return instrumenttype;
			}
		}

		public long? AlertId
		{
			get
			{
				if (!alertidvalid)
				{
					alertid = MelletiaWireformat.Long(buffer, ALERTID_OFFSET + offsetadjustment);
					alertidvalid = true;
				}
				return alertid;
			}
		}

		public double? TriggerValue
		{
			get
			{
				if (!triggervaluevalid)
				{
					triggervalue = BitConverter.ToDouble(buffer, TRIGGERVALUE_OFFSET + offsetadjustment);
					triggervaluevalid = true;
				}
				return triggervalue;
			}
		}
	}
}
