/*
 * Frames one message. It finds the data encoder registered for the message's exact runtime type,
 * writes a message header with the payload length and type id, then lets the data encoder write
 * the payload after it. BlockEncoder uses Length to size its buffer and to step between messages,
 * so Length and Encode must agree for each type.
 */
using System;
using System.Collections.Generic;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Encoder
{
	internal class MessageEncoder : IMessageEncoder
	{
		public class Builder
		{
			/// <summary>
			/// Keyed by exact runtime type, so a subclass of a registered type is not found.
			/// </summary>
			private Dictionary<Type, IDataEncoder> encoders;
			public Builder() { }

			/// <param name="type">Type of stream message</param>
			/// <param name="encoder">Data encoder to use for encode the type.</param>
			/// <returns>The Message Encoder Builder for chaining</returns>
			public MessageEncoder.Builder Add(Type type, IDataEncoder encoder )  
			{
				if ( encoders == null )
				{
					encoders = new Dictionary<Type, IDataEncoder>();
				}

				// Adding the same type twice throws, because Dictionary.Add rejects duplicate
				// keys.
				encoders.Add(type, encoder);
				return this;
			}

			/// <returns>Message Encoder instance</returns>
			public MessageEncoder Build() 
			{
				return new MessageEncoder( encoders );
			}
		}

		private readonly Dictionary<Type, IDataEncoder> encoders;
		private MessageEncoder( Dictionary<Type, IDataEncoder> encoders )
		{
			this.encoders = encoders;
		}

		public int Length(StreamMessage data) 
		{
			if ( data == null )
			{
				throw new ArgumentException("Data cannot be null");
			}

			IDataEncoder enc = null;
			if( encoders.TryGetValue(data.GetType(), out enc) ) 
			{
				// The result includes the message header: a 4-byte payload gives 4 +
				// MESSAGE_HEADER_LENGTH.
				return enc.Length(data) + HeaderLengths.MESSAGE_HEADER_LENGTH;
			}
			// An unregistered type counts as zero bytes, which matches Encode writing nothing for
			// it.
			return 0;
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data) 
		{
			if( data == null ) 
			{
				throw new ArgumentException("Data cannot be null");
			}
			if( dst == null ) 
			{
				throw new ArgumentException("Destination array cannot be null");
			}
			IDataEncoder enc = null;
			if( encoders.TryGetValue(data.GetType(), out enc)) 
			{
				return Encode(dst, offset, enc, data);
			}
			// dst comes back unchanged when no encoder is registered for the type.
			return dst;
		}

		/// <param name="type">Type of stream message</param>
		/// <param name="encoder">Data encoder to use for encode the type.</param>
		protected void Add(Type type, IDataEncoder encoder) 
		{
			encoders.Add(type, encoder);
		}

		private byte[] Encode(byte[] dst, int offset, IDataEncoder enc, StreamMessage data)  
		{
			// The header's length field holds the payload length only, without the header bytes
			// that Length adds.
			MessageHeader.Length(dst, offset, enc.Length(data));
			MessageHeader.Type(dst, offset, enc.Type());

			// The payload starts right after the header.
			return enc.Encode(dst, offset + HeaderLengths.MESSAGE_HEADER_LENGTH, data);
		}
	}
}
