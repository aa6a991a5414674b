using System;

using System.Collections.Generic;

using SelmeRen.Streamer.Message;

using SelmeRen.Streamer.SMessage;

namespace SelmeRen.Streamer.Client.Qitch.Encoder
{
	/// <summary>
	/// Builds a block header followed by messages in a new array. The first offset bytes are left
	/// zero for the caller.
	/// </summary>
	internal class BlockEncoder
	{
		public class Builder
		{
			private IMessageEncoder encoders;

			public Builder() { }

			/// <param name="val">Message encoder for block encoder to use.</param>
			/// <returns>Builder for chaining</returns>
			public BlockEncoder.Builder Encoder(IMessageEncoder val)
			{
				encoders = val;
				return this;
			}

			/// <returns>Block encoder for encoding stream data</returns>
			public BlockEncoder Build()
			{
				if( encoders == null ) 
				{
					throw new ArgumentException("Encoders cannot be null");
				}
				return new BlockEncoder(encoders);
			}
		}

		private readonly IMessageEncoder encoders;
		public BlockEncoder(IMessageEncoder encoders)
		{
			this.encoders = encoders;
		}

		/// <param name="sequence">Sequence number of block</param>
		/// <param name="offset">Offset to start writing encoded message to.</param>
		/// <param name="data">Stream message to encode in block encoder</param>
		/// <returns>Encoded message block</returns>
		public byte[] Encode(long sequence, int offset, StreamMessage data) 
		{
			if(data == null) 
			{
				return null;
			}
			int datalength = encoders.Length(data);
			int blocklength = datalength + HeaderLengths.BLOCK_HEADER_LENGTH;	

			byte[] dst = new byte[offset + blocklength];

			// The length field covers only the messages, not the block header.
			BlockHeader.Length(dst, offset, datalength);
			BlockHeader.Messagecount(dst, offset, 1);
			BlockHeader.Reserved(dst, offset, 0);
			BlockHeader.Sequence(dst, offset, sequence);

			return encoders.Encode(dst, offset + HeaderLengths.BLOCK_HEADER_LENGTH, data);
		}

		/// <param name="data">messages to encode in block.</param>
		/// <returns>Encoded message block.</returns>
		public byte[] Encode(long sequence, int offset, List<IWrappedMessage> data)  
		{
			// An empty list gives null. A list of only nulls still gives a header with count 0 and
			// length 0.
			if(data == null || data.Count == 0) 
			{
				return null;
			}

			int datalength = 0;
			int count = 0;
			// Each element is cast to StreamMessage, so an element of another type throws
			// InvalidCastException.
			foreach(StreamMessage msg in data) 
			{
				// Both loops must skip the same entries so that count and length match what is
				// written.
				if( msg == null)  
				{ 
					continue; 
				}
				datalength += encoders.Length(msg);
				count++;
			}

			int blocklength = HeaderLengths.BLOCK_HEADER_LENGTH + datalength;

			byte[] dst = new byte[offset + blocklength];

			BlockHeader.Length(dst, offset, datalength);
			BlockHeader.Messagecount(dst, offset, count);
			BlockHeader.Reserved(dst, offset, 0);
			BlockHeader.Sequence(dst, offset, sequence);

			int pos = offset + HeaderLengths.BLOCK_HEADER_LENGTH;
			foreach(StreamMessage msg in data) 
			{
				if( msg == null ) 
				{ 
					continue; 
				}
				encoders.Encode(dst, pos, msg);
				// Length includes the message header and is 0 for unregistered types, which write
				// nothing.
				pos += encoders.Length(msg);
			}

			return dst;
		}
	}
}
