/*
 * Decodes the message at a given buffer offset. It reads type and length from the message header,
 * picks the IDataDecoder registered for that type, checks that the buffer holds the whole message,
 * and passes the decoder the payload offset. DecodeMessage calls it once per message, with the
 * offset at the start of the header.
 */
using System;
using System.Collections.Generic;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch
{
	internal class MessageDecoder
	{
		public sealed class Builder 
		{
			/// <summary>
			/// Keyed by the type id each decoder reports through Type.
			/// </summary>
			private Dictionary<int?, IDataDecoder> decoders;

			public Builder() {}

			/// <param name="decoder">Data decoder ( type decoders that can handle qitch types ) to add to perform with block decoder instance</param>
			/// <returns>Builder for chaining</returns>
			public MessageDecoder.Builder Add(IDataDecoder decoder) 
			{
				if ( decoder == null ) 
				{
					throw new ArgumentException("Decoder cannot be null");
				}

				if ( decoders == null ) 
				{
					decoders = new Dictionary<int?, IDataDecoder>();
				}

				// A second decoder with the same type id makes Dictionary.Add throw.
				decoders.Add(decoder.Type(), decoder);
				return this;
			}

			/// <returns>Message decoder for block decoder</returns>
			public MessageDecoder Build() 
			{
				// Building with no decoders passes null, which the constructor rejects with an
				// ArgumentException.
				return new MessageDecoder( decoders );
			}
		}

		private Dictionary<int?, IDataDecoder> decoders;	

		private MessageDecoder(Dictionary<int?, IDataDecoder> decoders )
		{
			if (decoders == null) 
			{
				throw new ArgumentException("Decoders cannot be null");
			}
			this.decoders = decoders;
		}

		public StreamMessage Decode(byte[] src, int offset)  
		{
			if( src == null ) 
			{
				throw new ArgumentException("The source cannot be null");
			}

			// An empty array yields no message rather than an exception.
			if ( src.Length == 0 ) 
			{
				return null;
			}

			int messageType = MessageHeader.Type(src, offset);

			IDataDecoder dec = null;

			// An unknown type also gives null, which DecodeMessage skips while still counting the
			// message.
			if( !decoders.TryGetValue( messageType, out dec ) ) 
			{
				return null;
			}

			int length = MessageHeader.Length(src, offset);

			// Throws if the bytes from offset to the end of src are fewer than header plus
			// payload.
			Check( src, offset, length );

			// The data decoder receives the payload offset and the payload length, and never sees
			// the header.
			return dec.Decode(src, HeaderLengths.MESSAGE_HEADER_LENGTH + offset, length);
		}

		private static void Check(byte[] src, int offset, int datalength) 
		{
			// For example, a src of 100 bytes, offset 90 and a payload of 8 need 8 +
			// MESSAGE_HEADER_LENGTH to be at most 10.
			int avail = src.Length - offset;			
			int reqavail = HeaderLengths.MESSAGE_HEADER_LENGTH + datalength;

			if( avail < reqavail ) 
			{
				throw new ArgumentException("Not enough data available. Available: " + avail + " Required: " + reqavail);
			}
		}

	}
}
