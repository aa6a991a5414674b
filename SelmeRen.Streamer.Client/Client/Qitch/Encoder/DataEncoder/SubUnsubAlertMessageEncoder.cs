/*
 * Writes the fixed-size payload of an AlertSubscribeRequest: the request id first, then the
 * operation string and the mime type at their SubUnsubAlertMessageDef offsets.
 */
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
			// The operation goes into a field of FIXED_OPERATION_LENGTH bytes, which is why the
			// mime type's offset can be a constant.
			Qitch.AsciiString(dst, offset + ControlMessageDefinition.SubUnsubAlertMessageDef.OPERATION_OFFSET, msg.Operation, ControlMessageDefinition.SubUnsubAlertMessageDef.FIXED_OPERATION_LENGTH);
			Qitch.Mimetype(dst, offset + ControlMessageDefinition.SubUnsubAlertMessageDef.MIMETYPE_OFFSET, msg.Mimetype);

			return dst;
		}

		public int Length(StreamMessage data) 
		{
			// The same for every request, because the operation field has a fixed size.
			return ControlMessageDefinition.SubUnsubAlertMessageDef.FIXED_LENGTH;
		}

		public int Type() 
		{
			return ControlMessageDefinition.SubUnsubAlertMessageDef.TYPEID;
		}
	}
}
