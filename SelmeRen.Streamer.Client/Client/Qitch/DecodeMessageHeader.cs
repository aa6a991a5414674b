/*
 * Reads a message header's length and type into State, then always hands over to DecodeMessage.
 */
using System;

namespace SelmeRen.Streamer.Client.Qitch
{
	internal sealed class DecodeMessageHeader : IDecode
	{

		private readonly BlockDecoder blockDecoder;

		internal DecodeMessageHeader(BlockDecoder blockDecoder)
		{
			this.blockDecoder = blockDecoder;
		}

		public int Decode(State state, byte[] buffer)
		{
			if(blockDecoder.bufferLimit - blockDecoder.bufferPosition < HeaderLengths.MESSAGE_HEADER_LENGTH) 
			{
				return -1;
			}
			state.messagelength = MessageHeader.Length(buffer, blockDecoder.bufferPosition);
			state.messagetype = MessageHeader.Type(buffer, blockDecoder.bufferPosition);

			state.next = blockDecoder.decodemessage;

			// The position stays unchanged so that DecodeMessage, and MessageDecoder after it,
			// find the header still at the current position.
			return blockDecoder.bufferPosition;
		}
	}
}
