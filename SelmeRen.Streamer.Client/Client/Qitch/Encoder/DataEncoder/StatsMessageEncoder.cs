/*
 * Writes the payload of a StatsMessage, which holds only its request id, after the message header
 * that MessageEncoder writes.
 */
using System;

using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Client;

using SelmeRen.Streamer.Client.Qitch.Encoder;

namespace SelmeRen.Streamer.Client.Qitch.Encoder.DataEncoder
{
	class StatsMessageEncoder : IDataEncoder
	{

		public StatsMessageEncoder()
		{
		}

		public int Type() 
		{
			return ControlMessageDefinition.StatsMessageDef.TYPEID;
		}

		public int Length(StreamMessage data) 
		{
			// The length is constant, so MessageEncoder and BlockEncoder can size the buffer
			// without reading the message.
			return ControlMessageDefinition.StatsMessageDef.LENGTH;
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			// The request id occupies the start of the payload.
			Qitch.Int32(dst, offset, ((StatsMessage)data).RequestId);

			return dst;
		}
	}
}
