using System;

using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.Encoder.DataEncoder
{
	class FlowMessageEncoder : IDataEncoder
	{

		public FlowMessageEncoder()
		{
		}

		public int Type() 
		{
			return 107;
		}

		public int Length(StreamMessage data) 
		{
			return 4;
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			Qitch.UInt32(dst, offset, ((FlowMessage)data).Sequence);

			return dst;
		}
	}
}
