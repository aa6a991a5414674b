using System;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Client.Atmosphere
{
	/// <summary>
	/// decodes raw messages 
	/// </summary>
	internal class AtmosphereFrameDecoder
	{
		/// <summary>
		/// Input is a run of frames, each a decimal length, the delimiter, then that many content
		/// chars, e.g. "5|hello3|abc". The fields below keep their state between Decode calls, so a
		/// frame may be split across inputs; one instance must get one stream's chars in order. Ten
		/// chars hold the longest uint.
		/// </summary>
		private readonly char[] lengthbuffer = new char[10];
		int lengthbufferpos = 0;
		uint remaining = 0;
		bool foundRemaining = false;
		char[] contentbuffer = null;
		int contentbufferpos = 0;
		
		public AtmosphereFrameDecoder ()
		{
			 Delimiter = '|';
		}
		
		public char Delimiter { get; set; }
		
		/// <summary>
		/// Offset points to the char in input where the decoder should start decoding.
		/// </summary>
		/// <param name="input">The input to decode.</param>
		/// <param name="offset">The offset where input should start to get decoded.</param>
		public List<char[]> Decode(char[] input, int offset)
		{
			if (input == null)
				throw new ArgumentException("Input cannot be null");
			
			if (offset < 0)
				throw new ArgumentException("Negative offset");
			
			if (offset >= input.Length)
				throw new ArgumentException("Offset outside input");
			
			if (input.Length - offset == 0)
				return null;
			
			List<char[]> res = null;
			
			for (int i = offset; i < input.Length; i++)
			{
				char c = input[i];
				
				if (!foundRemaining)
				{
					if (c != Delimiter)
					{
						// not the delimiter, digit => continue with the next
						if (IsDigit(c) == false)
							throw new System.FormatException("Invalid character in length");
						
						// An eleventh digit is refused here, before ToUint sees it.
						if (lengthbufferpos >= lengthbuffer.Length)
							throw new System.FormatException("Invalid length");
						
						lengthbuffer[lengthbufferpos] = c;
						lengthbufferpos++;
					}
					else
					{
						// it's the delimiter 
						// calculate the length

						if (lengthbufferpos == 0)
							throw new System.FormatException("Missing length before delimiter");						
						
						uint length;
						try 
						{
							// ToUint may throw ArgumentException or FormatException; the caller
							// sees only FormatException.
							length = ToUint(lengthbuffer, 0, lengthbufferpos);
						}
						catch (Exception ex)
						{
							throw new System.FormatException("Invalid length", ex);
						}				
						
						// Array sizes are int, so a length that passes ToUint is still refused
						// above int.MaxValue.
						if (length > int.MaxValue)
							throw new System.FormatException("Invalid length");
						
						// the buffer grows with the content that actually arrives
						contentbuffer = new char[(int)Math.Min(length, (uint)(input.Length - i - 1))];
						// The buffer starts with room only for chars left after the delimiter.
						// That is 0 when the delimiter ends the input, and the buffer grows on the
						// next call.
						contentbufferpos = 0;
						remaining = length;
						foundRemaining = length > 0;	// a frame without content carries nothing
						
						// The length digits restart for the next frame. A zero-length frame adds
						// no entry to the result.
						lengthbufferpos = 0;
						
						continue;
					}
				}
		
				else if (remaining > 0)
				{
					// The buffer is full but the frame is not done, so grow it by the chars still
					// owed or the chars left in this input, whichever is less. E.g. 3 of 5 read
					// with 7 chars left: size becomes 3 + min(2, 7) = 5.
					if (contentbufferpos == contentbuffer.Length)
					{
						uint available = (uint)(input.Length - i);
						Array.Resize(ref contentbuffer, contentbufferpos + (int)Math.Min(remaining, available));
					}
					contentbuffer[contentbufferpos] = c;
					contentbufferpos++;
					remaining--;
					
					if (remaining == 0)
					{
						// starting with the next char, we want to collect the length
						
						if (res == null)
							res = new List<char[]>();
						
						res.Add(contentbuffer);
						// The finished array now belongs to the result list, so the next frame
						// gets a fresh buffer.
						contentbuffer = null;
						foundRemaining = false;
					}
				}
			}
			// Null when no frame completed in this call. E.g. "5|hel" returns null, then "lo3|abc"
			// returns "hello" and "abc".
			return res;
		}
		
		/// <summary>
		/// Only ASCII 0-9. char.IsDigit would also accept other Unicode decimal digits, which
		/// ToUint(char) cannot convert.
		/// </summary>
		private static bool IsDigit(char c)
		{
			switch (c) 
			{
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					return true;
				default:
					return false;
			}
		}
		
		/// <summary>
		/// Convert a range of digit chars to UINT.
		/// </summary>
		/// <param name="chars">The chars to convert.</param>
		/// <param name="offset">The offset of the first digit.</param>
		/// <param name="length">The number of digits.</param>
		/// <returns> The converted value.</returns>
		/// <exception cref="System.FormatException">Input value exceeds uint.MaxValue</exception>
		private static uint ToUint(char[] chars, int offset, int length)
		{
			if (chars == null)
				throw new ArgumentException("Input cannot be null");
			
			if (offset < 0)
				throw new ArgumentException("Offset cannot be negative");
			
			if (length < 1)
				throw new ArgumentException("Length cannot negative or 0");
			
			if (offset >= chars.Length)
				throw new ArgumentException("Offset outside input");
			
			int endOffset = offset + length;
				
			if (endOffset > chars.Length)
				throw new ArgumentException("Length outside input");
			
			// The maximum length of uint is 10 (eg. 4,294,967,295)
			if (length > 10)
				throw new ArgumentException("Character length too long for uin.");
				
			// ulong so that ten nines, 9,999,999,999, sum without overflow before the range check.
			ulong num = 0;
			
			int power = length-1;
			for (int i = offset; i < endOffset; i++)
			{
				char c = chars[i];
				uint n = ToUint(c);
				
				// Each digit is weighted by its place: "123" gives 1*100 + 2*10 + 3*1. The largest
				// power is 10^9, which a double holds exactly.
				num += n * (ulong)Math.Pow(10d, power);
				power--;
			}
			
			// Ten digits can still exceed the range, e.g. "4294967296".
			if (num > uint.MaxValue)
				throw new System.FormatException("Input value exceeds uint.MaxValue");
			
			// we just checked the bounds ... let's trust us
			return (uint)num;
			
		}
		
		/// <summary>
		/// Convert single char to UINT.
		/// </summary>
		/// <param name="c">The char to convert.</param>
		/// <returns> The converted value.</returns>
		/// <exception cref="System.FormatException">Character '" + c + "' not in [0-9]</exception>
		private static uint ToUint(char c)
		{
			switch (c)
			{
				case '0' :
					return 0;
				case '1' :
					return 1;
				case '2' :
					return 2;
				case '3' :
					return 3;
				case '4' :
					return 4;
				case '5' :
					return 5;
				case '6' :
					return 6;
				case '7' :
					return 7;
				case '8' :
					return 8;
				case '9' :
					return 9;
			}

			throw new System.FormatException("Character '" + c + "' not in [0-9]");
		}
	}
}
