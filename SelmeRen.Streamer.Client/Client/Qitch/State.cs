/*
 * Holds the mutable decoding state shared by BlockDecoder and its three steps: which step runs now
 * and next, the fields of the current block and message header, and the messages decoded so far.
 */
using System.Collections.Generic;

using SelmeRen.Streamer.Client.Qitch.Decoder;

namespace SelmeRen.Streamer.Client.Qitch
{
	internal class State 
	{
		public IDecode previous;
		/// <summary>
		/// BlockDecoder.Decode calls current and, on success, moves next into current and clears
		/// next. Each step sets next whenever it returns a position.
		/// </summary>
		public IDecode current;
		public IDecode next;
		public int blocklength;
		/// <summary>
		/// Counts down as DecodeMessage consumes messages. BlockDecoder resets it to -1 before
		/// reading a new block header.
		/// </summary>
		public int messagecount;
		public long blocksequencenumber;
		public int messagelength;
		public int messagetype;
		/// <summary>
		/// Created with the first decoded message, then handed out and reset to null by
		/// BlockDecoder.Decode.
		/// </summary>
		public List<DecodedStreamMessage> result;
	}
}
