/*
 * Turns one symbol info payload into a SymbolInfo by reading each field at a fixed offset from the
 * payload start, which MessageDecoder supplies just past the message header.
 */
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
			// Symbol is read at offset itself, so it opens the payload. Pqe and CaveatEmptor are
			// true only when their signed byte is above zero: 1 gives true, while 0 or -1 gives
			// false.
			return new SymbolInfo(){Symbol=Qitch.Symbol(src, offset), LocateCode=(Qitch.Locatecode(src, offset + MarketDataDefinition.SymbolInfoDef.LOCATECODE_OFFSET)), Excode=Qitch.Excode(src, offset + MarketDataDefinition.SymbolInfoDef.EXCODE_OFFSET), InstrumentType=Qitch.Instrumenttype(src, offset + MarketDataDefinition.SymbolInfoDef.INSTRUMENTTYPE_OFFSET), CurrencyId=Qitch.Currencyid(src, offset + MarketDataDefinition.SymbolInfoDef.CURRENCYID_OFFSET), HaltStatus=(Qitch.Sbyte(src, offset + MarketDataDefinition.SymbolInfoDef.HALTSTATUS_OFFSET)), HaltIndicator=(Qitch.Sbyte(src, offset + MarketDataDefinition.SymbolInfoDef.HALTINDICATOR_OFFSET)), RegSHOStatus=Qitch.Asciichar(src, offset + MarketDataDefinition.SymbolInfoDef.REGSHOSTATUS_OFFSET), Pqe=(Qitch.Sbyte(src, offset + MarketDataDefinition.SymbolInfoDef.PQE_OFFSET) > 0), CaveatEmptor=(Qitch.Sbyte(src, offset + MarketDataDefinition.SymbolInfoDef.CAVEATEMPTOR_OFFSET) > 0), BoardLotsize=(Qitch.Int32(src, offset + MarketDataDefinition.SymbolInfoDef.BOARDLOTSIZE_OFFSET)), };
		}
		/// <summary>
		/// This is the id under which MessageDecoder.Builder registers the decoder, and it must
		/// differ from every other registered decoder's id.
		/// </summary>
		public int Type() 
		{
			return MarketDataDefinition.SymbolInfoDef.TYPEID;
		}
	}
}
