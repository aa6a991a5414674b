using System;
using System.Text;

using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.Encoder.DataEncoder
{
	class SubUnsubAlertMessageEncoder : IDataEncoder
	{

		public SubUnsubAlertMessageEncoder()
		{
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			AlertSubscribeRequest msg = (AlertSubscribeRequest)data;

			Qitch.Int32(dst, offset, msg.RequestId);
			Qitch.AsciiString(dst, offset + 4, msg.Operation, 11);
			Qitch.Mimetype(dst, offset + 15, msg.Mimetype);

			return dst;
		}

		public int Length(StreamMessage data) 
		{
			return 35;
		}

		public int Type() 
		{
			return 117;
		}
	}
}
