using System;

using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
	class QuoteDecoder : IDataDecoder
	{	
		public QuoteDecoder()
		{
		}

		public StreamMessage Decode(byte[] src, int offset, int length) 
		{
			return new Quote(){LocateCode=(Qitch.Locatecode(src, offset + 8)), Timestamp=Qitch.Timestamp(src, offset), AskCondition=Qitch.Asciichar(src, offset + 12), AskExcode=Qitch.Excode(src, offset + 13), AskPrice=(Qitch.Dec8double(src, offset + 18)), AskSize=(Qitch.Dec8double(src, offset + 53)), BidCondition=Qitch.Asciichar(src, offset + 30), BidExcode=Qitch.Excode(src, offset + 31), BidPrice=(Qitch.Dec8double(src, offset + 36)), BidSize=(Qitch.Dec8double(src, offset + 61)), Indicator=Qitch.Asciichar(src, offset + 48), SharesPerSizeUnit=(Qitch.Int32(src, offset + 49)), };
		}
		public int Type() 
		{
			return 1;
		}
	}
}
