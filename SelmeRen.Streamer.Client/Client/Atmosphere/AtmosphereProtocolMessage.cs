/*
 * Reads a tracking id from message characters: everything before the first Delimiter, which is '|'
 * by default.
 */
using System;
using System.Text;

namespace SelmeRen.Streamer.Client.Atmosphere
{
	internal static class AtmosphereProtocolMessage
	{
        static AtmosphereProtocolMessage()
		{
			Delimiter = '|';
		}
		
		public static char Delimiter { get; set; }
		
		public static string TrackingId(char[] text)
		{
			if (text == null)
				throw new ArgumentException("Input cannot be null");
			
			StringBuilder trackingId = new StringBuilder();
			foreach (char c in text)
			{
				// With no delimiter the whole text becomes the id, and a leading delimiter gives
				// an empty string.
				if (c == Delimiter)
					break;

				trackingId.Append(c);
			}
			return trackingId.ToString();
		}
	}
}
