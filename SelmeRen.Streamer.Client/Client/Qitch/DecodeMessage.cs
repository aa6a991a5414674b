/*
 * Decodes one message of the current block. It hands the bytes at the block decoder's position to
 * MessageDecoder and collects the result in State.result. It then counts down the block's
 * remaining messages and chooses whether another message header or a new block header follows.
 */
using System.Collections.Generic;

using SelmeRen.Streamer.Message;

using SelmeRen.Streamer.Client.Qitch.Decoder;

namespace SelmeRen.Streamer.Client.Qitch
{
	internal sealed class DecodeMessage : IDecode
	{

		private readonly MessageDecoder decoders;
		private readonly BlockDecoder blockDecoder;

		internal DecodeMessage(MessageDecoder decoders, BlockDecoder blockDecoder)
		{
			this.decoders = decoders;
			this.blockDecoder = blockDecoder;
		}

		public int Decode(State state, byte[] buffer)
		{

			// The position still points at the message header, because DecodeMessageHeader does
			// not advance it. The check therefore needs header plus payload bytes, and returns -1
			// to wait if they are not all buffered.
			if(blockDecoder.bufferLimit - blockDecoder.bufferPosition < state.messagelength + HeaderLengths.MESSAGE_HEADER_LENGTH) 
			{
				return -1;
			}

			// MessageDecoder rereads the header at this position and returns null for a type with
			// no registered decoder.
			StreamMessage message = decoders.Decode(buffer, blockDecoder.bufferPosition);
			if(message != null) 
			{	
				// State.messagecount here counts the messages left in the block including this
				// one, so in a block of 3 the messages carry 3, 2 and 1. QitchDecoder groups
				// messages by these values.
				var decodedStreamMessage = new DecodedStreamMessage(message, state.messagecount, state.blocksequencenumber);
				if(state.result == null) 
				{
					state.result = new List<DecodedStreamMessage>();
				}

				decodedStreamMessage.Messagecount = state.messagecount;
				decodedStreamMessage.Blocksequencenumber = state.blocksequencenumber;

				state.result.Add(decodedStreamMessage);	
			}

			// A message without a decoder is still counted, so the count stays in step with the
			// bytes consumed.
			--state.messagecount;

			if ( state.messagecount > 0 ) 
			{
				state.next = blockDecoder.decodemessageheader;
			}
			else 
			{
				state.next = blockDecoder.decodeblockheader;
			}

			// Skips header and payload, landing on the next message header or block header.
			return blockDecoder.bufferPosition + HeaderLengths.MESSAGE_HEADER_LENGTH + state.messagelength;
		}
	}
}
