/*
 * Runs the first step of the block decoder's state machine: reads a block header at the block
 * decoder's current position into State and picks the next step. BlockDecoder.Decode calls it
 * through State.current and, on a non-negative return, moves its position there and switches to
 * State.next.
 */
namespace SelmeRen.Streamer.Client.Qitch
{
	internal sealed class DecodeBlockHeader : IDecode
	{
		private readonly BlockDecoder blockDecoder;

		internal DecodeBlockHeader(BlockDecoder blockDecoder)
		{
			this.blockDecoder = blockDecoder;
		}

		public int Decode(State state, byte[] buffer)
		{

			// Returning -1 leaves position and state untouched, so decoding stops until Add
			// supplies more bytes.
			if(blockDecoder.bufferLimit - blockDecoder.bufferPosition < HeaderLengths.BLOCK_HEADER_LENGTH) 
			{
				return -1;
			}

			state.blocklength = BlockHeader.Length(buffer, blockDecoder.bufferPosition);
			state.messagecount = BlockHeader.Messagecount(buffer, blockDecoder.bufferPosition);
			state.blocksequencenumber = BlockHeader.Sequence(buffer, blockDecoder.bufferPosition);

			// A block with a message count of zero holds no messages, so another block header is
			// read next.
			if( state.messagecount > 0 ) 
			{
				state.next = blockDecoder.decodemessageheader;
			}
			else 
			{
				state.next = blockDecoder.decodeblockheader;	
			}

			// The new position is just past the header, where the first message header starts.
			return blockDecoder.bufferPosition + HeaderLengths.BLOCK_HEADER_LENGTH;
		}
	}
}
