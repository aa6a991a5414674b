/*
 * Writes the single-field payload of a FlowMessage after the header that MessageEncoder writes in
 * front of it.
 */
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
			return ControlMessageDefinition.FlowMessageDef.TYPEID;
		}

		public int Length(StreamMessage data) 
		{
			// The size is fixed, whatever the message holds.
			return ControlMessageDefinition.FlowMessageDef.LENGTH;
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			// The sequence is written as an unsigned 32-bit value at the very start of the
			// payload.
			Qitch.UInt32(dst, offset, ((FlowMessage)data).Sequence);

			return dst;
		}
	}
}
