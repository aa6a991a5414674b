using System;

using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Client;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
	class SymbolInfoDecoder : IDataDecoder
	{	
		public SymbolInfoDecoder()
		{
		}

		public StreamMessage Decode(byte[] src, int offset, int length) 
		{
			return new SymbolInfo(){Symbol=Qitch.Symbol(src, offset), LocateCode=(Qitch.Locatecode(src, offset + 26)), Excode=Qitch.Excode(src, offset + 30), InstrumentType=Qitch.Instrumenttype(src, offset + 35), CurrencyId=Qitch.Currencyid(src, offset + 36), HaltStatus=(Qitch.Sbyte(src, offset + 39)), HaltIndicator=(Qitch.Sbyte(src, offset + 40)), RegSHOStatus=Qitch.Asciichar(src, offset + 41), Pqe=(Qitch.Sbyte(src, offset + 42) > 0), CaveatEmptor=(Qitch.Sbyte(src, offset + 43) > 0), BoardLotsize=(Qitch.Int32(src, offset + 44)), };
		}
		public int Type() 
		{
			return 10;
		}
	}
}
