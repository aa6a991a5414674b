/*
 * Decodes a fixed-layout message that holds, after a symbol key and a market-maker id, a run of
 * buy and sell price, volume and count fields, each split into regular and block figures. Set
 * resets all caches, lets SymbolKeyDecoder parse the leading key, and uses its LengthAdjustment to
 * shift every later offset. The properties read their fields from the buffer on demand and store
 * each result in a paired cache field. Values are decoded as prices into doubles, volumes with
 * Long, and transaction counts with Int.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class NethousePositionDecoder
	{
		public const byte MSG_TYPE = 39;

		/// <summary>
		/// The id directly follows the symbol key's base length.
		/// </summary>
		public static readonly int MMID_OFFSET = SymbolKeyDecoder.LENGTH;
		/// <summary>
		/// The wire order is not grouped by side. It runs buy block value, buy value, buy volume,
		/// sell value, sell volume, buy block volume, sell block value, sell block volume, then
		/// four counts. A new field must be placed by its real position, not by its name.
		/// </summary>
		public static readonly int BUYBLOCKVALUE_OFFSET = MMID_OFFSET + MelletiaWireformat.MMID_LENGTH;
		public static readonly int BUYVALUE_OFFSET =
			BUYBLOCKVALUE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int BUYVOLUME_OFFSET = BUYVALUE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		/// <summary>
		/// Buy volume uses LONG_LENGTH, so sell value starts that many bytes after buy volume
		/// rather than PRICE_LENGTH.
		/// </summary>
		public static readonly int SELLVALUE_OFFSET = BUYVOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int SELLVOLUME_OFFSET = SELLVALUE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		public static readonly int BUYBLOCKVOLUME_OFFSET =
			SELLVOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
		/// <summary>
		/// Buy block volume is also a long, so sell block value begins LONG_LENGTH bytes after it.
		/// </summary>
		public static readonly int SELLBLOCKVALUE_OFFSET =
			BUYBLOCKVOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int SELLBLOCKVOLUME_OFFSET =
			SELLBLOCKVALUE_OFFSET + MelletiaWireformat.PRICE_LENGTH;
		/// <summary>
		/// The four transaction counts are ints laid end to end: buy, sell, buy block, sell block.
		/// </summary>
		public static readonly int BUYTRANSACTIONS_OFFSET =
			SELLBLOCKVOLUME_OFFSET + MelletiaWireformat.LONG_LENGTH;
		public static readonly int SELLTRANSACTIONS_OFFSET =
			BUYTRANSACTIONS_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int BUYBLOCKTRANSACTIONS_OFFSET =
			SELLTRANSACTIONS_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int SELLBLOCKTRANSACTIONS_OFFSET =
			BUYBLOCKTRANSACTIONS_OFFSET + MelletiaWireformat.INT_LENGTH;
		/// <summary>
		/// LENGTH ends after the last int count. LONG_LENGTH adds the long-symbol adjustment for a
		/// longer key.
		/// </summary>
		public static readonly int LENGTH = SELLBLOCKTRANSACTIONS_OFFSET + MelletiaWireformat.INT_LENGTH;
		public static readonly int LONG_LENGTH = LENGTH + MelletiaWireformat.LONG_SYMBOL_LENGTH_ADJUSTMENT;

		private readonly SymbolKeyDecoder symbolkey;
		private byte[] buffer;

		/// <summary>
		/// Set takes this from symbolkey.LengthAdjustment, and it is zero after Clear.
		/// </summary>
		private int offsetadjustment;

		private bool mmidvalid;
		private string mmid;

		private bool buyblockvaluevalid;
		private double? buyblockvalue;

		private bool buyvaluevalid;
		private double? buyvalue;

		private bool buyvolumevalid;
		private long? buyvolume;

		private bool sellvaluevalid;
		private double? sellvalue;

		private bool sellvolumevalid;
		private long? sellvolume;

		private bool buyblockvolumevalid;
		private long? buyblockvolume;

		private bool sellblockvaluevalid;
		private double? sellblockvalue;

		private bool sellblockvolumevalid;
		private long? sellblockvolume;

		private bool buytransactionsvalid;
		private int? buytransactions;

		private bool selltransactionsvalid;
		private int? selltransactions;

		private bool buyblocktransactionsvalid;
		private int? buyblocktransactions;

		private bool sellblocktransactionsvalid;
		private int? sellblocktransactions;

		public NethousePositionDecoder()
		{
			symbolkey = new SymbolKeyDecoder();
		}

		public NethousePositionDecoder Set(byte[] buffer)
		{
			// Clear runs first because it nulls buffer and zeroes the adjustment that the next
			// lines set again.
			Clear();
			symbolkey.Set(buffer);
			offsetadjustment = symbolkey.LengthAdjustment;
			this.buffer = buffer;
			return this;
		}

		public NethousePositionDecoder Clear()
		{
			symbolkey.Clear();
			offsetadjustment = 0;

			mmidvalid = false;
			mmid = null;

			buyblockvaluevalid = false;
			buyblockvalue = null;

			buyvaluevalid = false;
			buyvalue = null;

			buyvolumevalid = false;
			buyvolume = null;

			sellvaluevalid = false;
			sellvalue = null;

			sellvolumevalid = false;
			sellvolume = null;

			buyblockvolumevalid = false;
			buyblockvolume = null;

			sellblockvaluevalid = false;
			sellblockvalue = null;

			sellblockvolumevalid = false;
			sellblockvolume = null;

			buytransactionsvalid = false;
			buytransactions = null;

			selltransactionsvalid = false;
			selltransactions = null;

			buyblocktransactionsvalid = false;
			buyblocktransactions = null;

			sellblocktransactionsvalid = false;
			sellblocktransactions = null;

			buffer = null;

			return this;
		}
		/// <summary>
		/// Exposes the key decoder, which has already parsed the same buffer in Set, so callers can
		/// read the symbol fields from it.
		/// </summary>
		public SymbolKeyDecoder SymbolKey { get { return symbolkey; } }

		public string Mmid
		{
			get
			{
				if (!mmidvalid)
				{
					// The id is read at its shifted offset with the fixed MMID_LENGTH width.
					mmid =
						MelletiaWireformat.String(buffer, MMID_OFFSET + offsetadjustment,
							MelletiaWireformat.MMID_LENGTH);
					mmidvalid = true;
				}
				return mmid;
			}
		}

		public double? BuyBlockValue
		{
			get
			{
				if (!buyblockvaluevalid)
				{
					// Buy block value is the first number after the id, ahead of buy value.
					buyblockvalue =
						MelletiaWireformat.Price.Double(buffer, BUYBLOCKVALUE_OFFSET + offsetadjustment);
					buyblockvaluevalid = true;
				}
				return buyblockvalue;
			}
		}

		public double? BuyValue
		{
			get
			{
				if (!buyvaluevalid)
				{
					buyvalue =
						MelletiaWireformat.Price.Double(buffer, BUYVALUE_OFFSET + offsetadjustment);
					buyvaluevalid = true;
				}
				return buyvalue;
			}
		}

		public long? BuyVolume
		{
			get
			{
				if (!buyvolumevalid)
				{
					// Volumes are read with Long rather than as prices, so they come back as whole
					// numbers.
					buyvolume = MelletiaWireformat.Long(buffer, BUYVOLUME_OFFSET + offsetadjustment);
					buyvolumevalid = true;
				}
				return buyvolume;
			}
		}

		public double? SellValue
		{
			get
			{
				if (!sellvaluevalid)
				{
					sellvalue =
						MelletiaWireformat.Price.Double(buffer, SELLVALUE_OFFSET + offsetadjustment);
					sellvaluevalid = true;
				}
				return sellvalue;
			}
		}

		public long? SellVolume
		{
			get
			{
				if (!sellvolumevalid)
				{
					sellvolume = MelletiaWireformat.Long(buffer, SELLVOLUME_OFFSET + offsetadjustment);
					sellvolumevalid = true;
				}
				return sellvolume;
			}
		}

		public long? BuyBlockVolume
		{
			get
			{
				if (!buyblockvolumevalid)
				{
					buyblockvolume =
						MelletiaWireformat.Long(buffer, BUYBLOCKVOLUME_OFFSET + offsetadjustment);
					buyblockvolumevalid = true;
				}
				return buyblockvolume;
			}
		}

		public double? SellBlockValue
		{
			get
			{
				if (!sellblockvaluevalid)
				{
					sellblockvalue =
						MelletiaWireformat.Price.Double(buffer, SELLBLOCKVALUE_OFFSET + offsetadjustment);
					sellblockvaluevalid = true;
				}
				return sellblockvalue;
			}
		}

		public long? SellBlockVolume
		{
			get
			{
				if (!sellblockvolumevalid)
				{
					sellblockvolume =
						MelletiaWireformat.Long(buffer, SELLBLOCKVOLUME_OFFSET + offsetadjustment);
					sellblockvolumevalid = true;
				}
				return sellblockvolume;
			}
		}

		public int? BuyTransactions
		{
			get
			{
				if (!buytransactionsvalid)
				{
					// Counts are read with Int, and each starts INT_LENGTH bytes after the
					// previous one.
					buytransactions =
						MelletiaWireformat.Int(buffer, BUYTRANSACTIONS_OFFSET + offsetadjustment);
					buytransactionsvalid = true;
				}
				return buytransactions;
			}
		}

		public int? SellTransactions
		{
			get
			{
				if (!selltransactionsvalid)
				{
					selltransactions =
						MelletiaWireformat.Int(buffer, SELLTRANSACTIONS_OFFSET + offsetadjustment);
					selltransactionsvalid = true;
				}
				return selltransactions;
			}
		}

		public int? BuyBlockTransactions
		{
			get
			{
				if (!buyblocktransactionsvalid)
				{
					buyblocktransactions =
						MelletiaWireformat.Int(buffer, BUYBLOCKTRANSACTIONS_OFFSET + offsetadjustment);
					buyblocktransactionsvalid = true;
				}
				return buyblocktransactions;
			}
		}

		public int? SellBlockTransactions
		{
			get
			{
				if (!sellblocktransactionsvalid)
				{
					// Reads the final count, which ends at LENGTH plus the adjustment.
					sellblocktransactions =
						MelletiaWireformat.Int(buffer, SELLBLOCKTRANSACTIONS_OFFSET + offsetadjustment);
					sellblocktransactionsvalid = false;
				}
				return sellblocktransactions;
			}
		}
	}
}
