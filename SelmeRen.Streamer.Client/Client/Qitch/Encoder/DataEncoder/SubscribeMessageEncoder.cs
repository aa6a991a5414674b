/*
 * Writes a SubscribeRequest payload of variable size. A fixed part holds the request id, action,
 * mime type, the skip-initial-load flag, conflation and the two counts. It is followed by every
 * symbol in SYMBOL_LENGTH-byte slots, then one byte per market data type. Length and Encode use
 * the same two helper methods, so the size MessageEncoder reports matches where Encode places the
 * symbols and types.
 */
using System;

using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Client;

using SelmeRen.Streamer.Client.Qitch.Encoder;

namespace SelmeRen.Streamer.Client.Qitch.Encoder.DataEncoder
{
	class SubscribeMessageEncoder : IDataEncoder
	{

		public SubscribeMessageEncoder()
		{
		}

		public int Type() 
		{
			return ControlMessageDefinition.SubscribeMessageDef.TYPEID;
		}

		public int Length(StreamMessage data) 
		{
			var sub = (SubscribeRequest) data;
			// For 2 symbols and 3 types this gives FIXED_LENGTH + 2 * SYMBOL_LENGTH + 3.
			return ControlMessageDefinition.SubscribeMessageDef.FIXED_LENGTH + GetSymbolsLength( sub ) + GetMarketdataTypesLength( sub );
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			SubscribeRequest msg = (SubscribeRequest)data;

			Qitch.Int32(dst, offset,  msg.RequestId );
			Qitch.Action(dst, offset + ControlMessageDefinition.SubscribeMessageDef.ACTION_OFFSET, msg.Action );
			Qitch.Mimetype(dst, offset + ControlMessageDefinition.SubscribeMessageDef.MIMETYPE_OFFSET, msg.Mimetype );
			Qitch.Boolean(dst, offset + ControlMessageDefinition.SubscribeMessageDef.SKIP_HEAVY_INITIAL_LOAD_OFFSET, msg.SkipHeavyInitialLoad );
			Qitch.Conflation(dst, offset + ControlMessageDefinition.SubscribeMessageDef.CONFLATION_OFFSET, msg.Conflation );
			// The symbol count takes 32 bits, while the type count below takes one byte.
			Qitch.Int32(dst, offset + ControlMessageDefinition.SubscribeMessageDef.NUMBER_OF_SYMBOLS_OFFSET, msg.Symbols.Length );
			// The cast keeps only the low 8 bits of Types.Length, so 256 types would be written as
			// 0.
			Qitch.Byte(dst, offset + ControlMessageDefinition.SubscribeMessageDef.NUMBER_OF_TYPES_OFFSET, (byte) msg.Types.Length );

			// Symbols start right after the fixed part.
			EncodeSymbols( msg, offset + ControlMessageDefinition.SubscribeMessageDef.FIXED_LENGTH, dst );
			// Types start after the last symbol slot, for example at FIXED_LENGTH + 2 *
			// SYMBOL_LENGTH from offset when there are 2 symbols.
			EncodeMarketdataTypes( msg, offset + ControlMessageDefinition.SubscribeMessageDef.FIXED_LENGTH + GetSymbolsLength(msg), dst );

			return dst;
		}

		private int GetSymbolsLength(SubscribeRequest data) 
		{
			return Qitch.SYMBOL_LENGTH * data.Symbols.Length;
		}

		private int GetMarketdataTypesLength(SubscribeRequest data) 
		{
			return data.Types.Length;
		}

		private void EncodeSymbols( SubscribeRequest data , int offset, byte[] dst) 
		{
			for(int i = 0; i < data.Symbols.Length; i++ ) 
			{
				// Symbol i fills the SYMBOL_LENGTH bytes starting i * SYMBOL_LENGTH into the
				// symbol area.
				Qitch.Symbol(dst, offset + i*Qitch.SYMBOL_LENGTH, data.Symbols[i]);
			}
		}

		private void EncodeMarketdataTypes( SubscribeRequest data , int offset, byte[] dst) 
		{
			for(int i = 0; i < data.Types.Length; i++ ) 
			{
				// Each type takes one byte, so type i sits i bytes into the type area.
				Qitch.Marketdatatype(dst, offset + i, data.Types[i]);
			}
		}
	}
}
