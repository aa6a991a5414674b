/*
 * Reads the leading type byte of a message: the low seven bits give the message type and the high
 * bit marks long format, each decoded once per buffer and cached.
 */
using System;

namespace SelmeRen.Streamer.Melletia
{
	internal class GenericDataMessageDecoder
	{
		public const int TYPE_OFFSET = 0;
		public const int LENGTH = 1; // sizeof(byte)

		private byte[] buffer;

		private Boolean typevalid;
		private int? type;

		private Boolean islongformatvalid;
		private Boolean islongformat;

		public GenericDataMessageDecoder()
		{
		}

		public GenericDataMessageDecoder Set(byte[] buffer)
		{
			Clear();

			this.buffer = buffer;

			return this;
		}

		public GenericDataMessageDecoder Clear()
		{
			typevalid = false;
			type = null;

			islongformatvalid = false;
			islongformat = false;

			buffer = null;
			
			return this;
		}

		public int? Type
		{
			get
			{
				if (!typevalid)
				{
					byte t = buffer[TYPE_OFFSET];
					// A header byte of 230, for example, yields type 102 with IsLongFormat true,
					// while 102 yields type 102 in short format.
					type = t > 127 ? t - 128 : t;
					typevalid = true;
				}
				return type;
			}
		}

		public bool IsLongFormat
		{
			get
			{
				if (!islongformatvalid)
				{
					islongformat = buffer[TYPE_OFFSET] > 127;
					islongformatvalid = true;
				}
				return islongformat;
			}
		}
	}
}
