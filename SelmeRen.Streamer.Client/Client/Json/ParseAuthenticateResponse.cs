using System;
using System.IO;
using System.Text;

namespace SelmeRen.Streamer.Client.Json
{
	/// <summary>
	/// Parses the responses from enduser authentication. Currently not a JSON 
	/// parser but does the job for this response.
	/// </summary>
    [System.Obsolete]
    internal class ParseAuthenticateResponse
	{
		private static readonly int EOS = -1;
		private static readonly int QUOTE = '"';
		private static readonly int COLON = ':';

		// Auth response 
		//     {"@c":".AuthenticateEnduserResponse","code":{"value":0,"name":"AuthMessageCode::OK"},"sid":"<sid>","ssid":"<ssid>"}
		//     search for "sid", then from that pos search for : and "
		
		private static readonly char[] SIDNAME = new char[] {'s', 'i', 'd'};

		public ParseAuthenticateResponse()
		{
		}

		/// <summary>
		/// Returns the value of the first "sid" key, or null if there is none, the stream ends
		/// first, or the value is empty.
		/// </summary>
		public string Parse(System.IO.Stream stream) {

			StreamReader r = new StreamReader(stream);
			
			string sid = null;
			
			while (true)
			{
				int c = r.Read();
				
				if (c == EOS) 
				{
					break;
				}
				
				if (WS(c)) 
					continue;
				
				if (c == QUOTE)
				{
					// it's a match if we then have sid" not sjr
					if (MATCH(r, SIDNAME)) 
					{
						sid = STRINGVAL(r);
						//and then get quoted value of it
						break;
					}
				}
			}
			
			return sid;
		}

		internal static bool WS(int c) 
		{
			switch (c)
			{
				case 0x0020: //space
				case 0x000a: //newline
				case 0x000d: // CR
				case 0x0009: // TAB
					return true;
			}
			return false;
		}

		internal static bool MATCH(StreamReader r, char[] str) 
		{
			int pos = 0;
			int i = 0;
			
			while (true)
			{
				int c = r.Read();

				if (c == EOS) 
				{
					break;
				}

				// first 3 must be an exact match
				if (c == QUOTE)
				{
					// True only if all of str matched just before the quote: "si" stops at pos 2
					// of 3, and "sidx" fails at x.
					return pos == str.Length;
				}
				else 
				{
					if (i >= str.Length)
						return false;
					
					if (c == str[i]) {
						pos++;	
					}
					else 
					{
						return false;
					}
				}
				i++;
			}
			return false;
		}

		// Not an exact match since it tolerates whitespace before and after colon
        internal static string STRINGVAL(StreamReader r)
		{
			// try and read a colon
			int c;
			while(true)
			{
				c = r.Read();
				
				if (c == EOS)
				{
					break;
				}
	
				if (WS(c)) 
					continue;
				
				break;
			}
			
			if (c != COLON) // exit conditions break;
			{
				return null;
			}
			
			// collect the string until closed quotes
			while(true)
			{
				c = r.Read();
				
				if (c == EOS)
				{
					break;
				}
	
				if (WS(c)) 
					continue;

				break;
			}
			
			if (c != QUOTE)
			{
				return null;
			}
			
			StringBuilder buf = new StringBuilder();

			// Characters are copied verbatim and escapes are not decoded, so the first quote ends
			// the value.
			while(true)
			{
				c = r.Read();
				
				if (c == EOS)
				{
					break;
				}
				
				if (c == QUOTE)
				{
					break;
				}
				
				buf.Append((char)c);
			}
			
			// An empty value "" yields null, the same as a missing key.
			return buf.Length > 0 ? buf.ToString() : null;
		}
	}
}
