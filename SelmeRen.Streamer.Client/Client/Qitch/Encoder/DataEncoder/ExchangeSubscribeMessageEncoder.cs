/*
 * Writes the payload of an ExchangeSubscribeRequest. MessageEncoder looks this encoder up by the
 * request's runtime type, writes the message header, and calls Encode with offset just past that
 * header.
 */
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
			return ControlMessageDefinition.ExchangeSubscribeMessageDef.TYPEID;
		}

		/// <summary>
		/// The payload size does not depend on the message's contents, so every request takes
		/// FIXED_LENGTH bytes.
		/// </summary>
		public int Length(StreamMessage data) 
		{
			return ControlMessageDefinition.ExchangeSubscribeMessageDef.FIXED_LENGTH;
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			// data is expected to be the type this encoder was registered under in MessageEncoder.
			// Any other type makes the cast throw InvalidCastException.
			ExchangeSubscribeRequest msg = (ExchangeSubscribeRequest)data;

			// The request id opens the payload, and the other fields follow at their
			// ExchangeSubscribeMessageDef offsets.
			Qitch.Int32(dst, offset, msg.RequestId);
			Qitch.Action(dst, offset + ControlMessageDefinition.ExchangeSubscribeMessageDef.ACTION_OFFSET, msg.Action);
			Qitch.Mimetype(dst, offset + ControlMessageDefinition.ExchangeSubscribeMessageDef.MIMETYPE_OFFSET, msg.Mimetype);
			Qitch.Conflation(dst, offset + ControlMessageDefinition.ExchangeSubscribeMessageDef.CONFLATION_OFFSET, msg.Conflation);
			Qitch.Excode(dst, offset + ControlMessageDefinition.ExchangeSubscribeMessageDef.EXCODE_OFFSET, msg.Exchange);

			return dst;
		}
	}
}
