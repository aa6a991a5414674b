using System;

using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
	class SymbolStatusDecoder : IDataDecoder
	{	
		public SymbolStatusDecoder()
		{
		}

		public StreamMessage Decode(byte[] src, int offset, int length) 
		{
			return new SymbolStatus(){LocateCode=(Qitch.Locatecode(src, offset)), HaltStatus=(Qitch.Sbyte(src, offset + 4)), HaltIndicator=(Qitch.Sbyte(src, offset + 5)), RegSHOStatus=Qitch.Asciichar(src, offset + 6), ClosingCalculatedPrice=(Qitch.Dec8double(src, offset + 7)), EffectiveTime=Qitch.Timestamp(src, offset + 15), OpeningTime=Qitch.Timestamp(src, offset + 23), Note=Qitch.Note(src, offset + 31), Symbol=Qitch.Symbol(src, offset + 81), };
		}
		public int Type() 
		{
			return 11;
		}
	}
}
