using System;

using System.Collections.Generic;

using SelmeRen.Streamer.Message;

using SelmeRen.Streamer.Client.Qitch.DataDecoder;

using SelmeRen.Streamer.Client.Qitch.Decoder;

using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch
{
	/// <summary>
	/// Collects raw bytes in a fixed buffer and decodes them with a state machine: block header,
	/// message header, message. Each state returns a new position, or -1 to end the pass without
	/// advancing.
	/// </summary>
	internal class BlockDecoder
	{	
		public sealed class Builder 
		{
			private int buffersize;
			private MessageDecoder.Builder decoders;
			/// <param name="buffersize">Size of buffer for block decoder</param>
			public Builder(int buffersize)
			{
				this.buffersize = buffersize;
			}

			/// <param name="decoder">Decoder to add for decoding.</param>
			/// <returns>Builder for chaining</returns>
			public BlockDecoder.Builder Add(IDataDecoder decoder) 
			{
				if( decoders == null) 
				{
					decoders = new MessageDecoder.Builder();
				}
				decoders.Add(decoder);
				return this;
			}

			/// <returns>Block decoder instance to decode block data with</returns>
			public BlockDecoder Build() 
			{
				// Add must come before Build, since decoders is created on the first Add.
				return new BlockDecoder(decoders.Build(), buffersize);
			}
		}

		private readonly MessageDecoder decoders;
		private readonly byte[] buffer;

		private readonly State state;

		/// <summary>
		/// Add sets doflip for the next Decode and Decode sets docompact for the next Add, so the
		/// buffer alternates between filling and reading.
		/// </summary>
		private bool docompact;
		private bool doflip;

		internal IDecode decodeblockheader;
		internal IDecode decodemessageheader;
		internal IDecode decodemessage;

		internal readonly int bufferCapacity;

		/// <summary>
		/// While filling, this is where the next Add copies to; while decoding, it is the read
		/// position and bufferLimit marks the end of valid data.
		/// </summary>
		internal int bufferPosition;

		internal int messagelength;

		internal int bufferLimit;

		/// <param name="decoders">Decoders to use for decoding message data</param>
		/// <param name="capacity">Size of buffer for block decoder</param>
		public BlockDecoder(MessageDecoder decoders, int capacity)
		{
			if (decoders == null) 
			{
				throw new ArgumentException("Decoders cannot be null");
			}

			this.decoders = decoders;
			buffer = new byte[capacity];
			bufferPosition = 0;
			messagelength = 0;
			bufferCapacity = capacity;
			bufferLimit = bufferCapacity;

			decodeblockheader = new DecodeBlockHeader(this);
			decodemessageheader = new DecodeMessageHeader(this);
			decodemessage = new DecodeMessage(decoders, this);
			state = new State();
			state.current = decodeblockheader;
		}

		/// <returns>Count of messages in current block.</returns>
		public int Messagecount() 
		{
			return state.messagecount;
		}

		/// <returns>Sequence number of current block</returns>
		public long Blocksequencenumber() 
		{
			return state.blocksequencenumber;
		}

		/// <param name="bytes">Bytes to add to decoding buffer.</param>
		/// <param name="offset">Offset to start copy from</param>
		/// <param name="length">Length to copy from</param>
		/// <returns>Count of bytes not added to block decoder buffer.</returns>
		public int Add(byte[] bytes, int offset, int length) 
		{

			int notconsumed = 0;

			if( bytes != null) 
			{

				int remainder = 0;
				//compact takes what's left and puts it to the front so we can abuse the buffer a little more.
				if(docompact) 
				{

					// Moves the unread bytes to the front so a message split across Adds stays
					// contiguous: limit 100 and position 70 move 30 bytes to 0..29, and the next
					// Add copies at 30.
					remainder = bufferPosition <= bufferLimit ? bufferLimit - bufferPosition : 0;

					Array.Copy( buffer, bufferPosition, buffer, 0, remainder );

					bufferPosition = remainder;
					bufferLimit = bufferCapacity;

					docompact = false;
				}

				// Input that does not fit is cut at the buffer end: capacity 1000, position 900,
				// length 250 copies 100 and returns 150 for the caller to add again.
				if (length + bufferPosition > buffer.Length) 
				{
					notconsumed = length - (buffer.Length - bufferPosition);
					Array.Copy( bytes, offset, buffer, bufferPosition, length - notconsumed );
					// messagelength marks the end of valid data; Decode stops once it has results
					// and reaches it.
					messagelength = buffer.Length;
					bufferPosition = buffer.Length;
				}
				else 
				{
					Array.Copy( bytes, offset, buffer, bufferPosition, length );
					messagelength = bufferPosition + length;
					bufferPosition += length;
				}
				doflip = true;
			}

			return notconsumed;
		}

		/// <returns>Messages decoded while decoding block.</returns>
		public List<DecodedStreamMessage> Decode()  
		{

			if( doflip ) 
			{
				// The filled length becomes the limit and decoding restarts at 0, including any
				// carried-over bytes.
				bufferLimit = bufferPosition;
				bufferPosition = 0;

				doflip = false;
			}

			// A new block clears every header field; mid-block only the message fields are
			// cleared, keeping block length, count and sequence.
			if( state.current == decodeblockheader ) 
			{
				state.blocklength = -1;
				state.messagecount = -1;
				state.blocksequencenumber = -1;
				state.messagelength = -1;
				state.messagetype = -1;
			}
			else if( state.current == decodemessageheader ) 
			{
				state.messagelength = -1;		
				state.messagetype = -1;
			}

			try 
			{
				int position = 0;
				do 
				{
					position = state.current.Decode(state, buffer);
					if(position != -1) 
					{
						state.previous = state.current;
						// The state just run chose state.next, which becomes the current state.
						state.current = state.next;
						state.next = null;
						bufferPosition = position;
					}

					// Ends the pass once at least one message is decoded and all buffered bytes
					// are consumed.
					if(state.result != null && position >= messagelength) 
					{
						break;
					}

				} while( position >= 0 );

			}
			catch(Exception exception) 
			{
				// On any error, decoding restarts at a block header and the buffered bytes are
				// dropped before the exception is rethrown.
				state.current = decodeblockheader;
				bufferPosition = 0;
				bufferLimit = bufferCapacity;

				throw exception;
			}

			List<DecodedStreamMessage> result = state.result;
			// Cleared so the next Decode starts a new list.
			state.result = null;

			// The next Add moves the unread remainder to the front.
			docompact = true;

			return result;
		}

	}		
}
