using System;

using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.Encoder.DataEncoder
{
	class ExchangeSubscribeMessageEncoder : IDataEncoder
	{

		public ExchangeSubscribeMessageEncoder()
		{
		}

		public int Type() 
		{
			return 114;
		}

		public int Length(StreamMessage data) 
		{
			return 34;
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			ExchangeSubscribeRequest msg = (ExchangeSubscribeRequest)data;

			Qitch.Int32(dst, offset, msg.RequestId);
			Qitch.Action(dst, offset + 4, msg.Action);
			Qitch.Mimetype(dst, offset + 5, msg.Mimetype);
			Qitch.Conflation(dst, offset + 25, msg.Conflation);
			Qitch.Excode(dst, offset + 29, msg.Exchange);

			return dst;
		}
	}
}
