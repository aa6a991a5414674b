/*
 * Turns one symbol status payload into a SymbolStatus, reading every field at a fixed offset from
 * the payload start that MessageDecoder passes in.
 */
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
			// LocateCode is read at offset itself, so it opens the payload. EffectiveTime and
			// OpeningTime go through the same Timestamp reader, each at its own offset.
			return new SymbolStatus(){LocateCode=(Qitch.Locatecode(src, offset)), HaltStatus=(Qitch.Sbyte(src, offset + MarketDataDefinition.SymbolStatusDef.HALTSTATUS_OFFSET)), HaltIndicator=(Qitch.Sbyte(src, offset + MarketDataDefinition.SymbolStatusDef.HALTINDICATOR_OFFSET)), RegSHOStatus=Qitch.Asciichar(src, offset + MarketDataDefinition.SymbolStatusDef.REGSHOSTATUS_OFFSET), ClosingCalculatedPrice=(Qitch.Dec8double(src, offset + MarketDataDefinition.SymbolStatusDef.CLOSINGCALCULATEDPRICE_OFFSET)), EffectiveTime=Qitch.Timestamp(src, offset + MarketDataDefinition.SymbolStatusDef.EFFECTIVETIME_OFFSET), OpeningTime=Qitch.Timestamp(src, offset + MarketDataDefinition.SymbolStatusDef.OPENINGTIME_OFFSET), Note=Qitch.Note(src, offset + MarketDataDefinition.SymbolStatusDef.NOTE_OFFSET), Symbol=Qitch.Symbol(src, offset + MarketDataDefinition.SymbolStatusDef.SYMBOL_OFFSET), };
		}
		/// <summary>
		/// MessageDecoder selects this decoder when a message header's type equals this id.
		/// </summary>
		public int Type() 
		{
			return MarketDataDefinition.SymbolStatusDef.TYPEID;
		}
	}
}
