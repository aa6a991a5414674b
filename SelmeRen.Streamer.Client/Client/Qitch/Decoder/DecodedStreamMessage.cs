using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder
{
	/// <summary>
	/// Messagecount is filled with the block's messages still unread, this one included, so it
	/// counts down within a block.
	/// </summary>
	internal class DecodedStreamMessage
	{

		/// <param name="message">stream message to wrap</param>
		/// <param name="messageCount">message count</param>
		/// <param name="blockSequenceNumber">sequence number associated with the message</param>
		public DecodedStreamMessage(StreamMessage message, int messageCount, long blockSequenceNumber)
		{
			this.Message = message;
			Messagecount = messageCount;
			Blocksequencenumber = blockSequenceNumber;
		}

		/// <summary>
		/// Decoded message payload
		/// </summary>
		public StreamMessage Message
		{
			get; internal set;
			
		}

		/// <summary>
		/// Count of messages in message block
		/// </summary>
		public int Messagecount
		{
			get; internal set;
			
		}

		/// <summary>
		/// Stream sequence number ( incremented by block )
		/// </summary>
		public long Blocksequencenumber
		{
			get; internal set;
			
		}
	}
}
