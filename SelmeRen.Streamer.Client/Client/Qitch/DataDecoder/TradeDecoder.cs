using System;

using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
	class TradeDecoder : IDataDecoder
	{	
		public TradeDecoder()
		{
		}

		public StreamMessage Decode(byte[] src, int offset, int length) 
		{
			return new Trade(){Timestamp=Qitch.Timestamp(src, offset), LocateCode=(Qitch.Locatecode(src, offset + 8)), Price=(Qitch.Dec8double(src, offset + 12)), Size=(Qitch.Dec8double(src, offset + 72)), Indicator=Qitch.Asciichar(src, offset + 24), Tick=Qitch.Tick(src, offset + 25), AccumulatedVolume=(Qitch.Dec8double(src, offset + 80)), SequenceNumber=(Qitch.Int32(src, offset + 34)), Flags=(Qitch.Int32(src, offset + 38)), BuyerId=Qitch.Mmid(src, offset + 42), SellerId=Qitch.Mmid(src, offset + 46), RangeIndicator=Qitch.Rangeindicator(src, offset + 50), MatchId=(Qitch.Int64(src, offset + 51)), Vwap=(Qitch.Dec8double(src, offset + 59)), Excode=Qitch.Excode(src, offset + 67), };
		}
		public int Type() 
		{
			return 3;
		}
	}
}
