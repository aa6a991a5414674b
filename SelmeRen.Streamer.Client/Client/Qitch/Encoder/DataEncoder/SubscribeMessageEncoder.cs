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
			return 102;
		}

		public int Length(StreamMessage data) 
		{
			var sub = (SubscribeRequest) data;
			return 35 + GetSymbolsLength( sub ) + GetMarketdataTypesLength( sub );
		}

		public byte[] Encode(byte[] dst, int offset, StreamMessage data)
		{
			SubscribeRequest msg = (SubscribeRequest)data;

			Qitch.Int32(dst, offset,  msg.RequestId );
			Qitch.Action(dst, offset + 4, msg.Action );
			Qitch.Mimetype(dst, offset + 5, msg.Mimetype );
			Qitch.Boolean(dst, offset + 25, msg.SkipHeavyInitialLoad );
			Qitch.Conflation(dst, offset + 26, msg.Conflation );
			Qitch.Int32(dst, offset + 30, msg.Symbols.Length );
			Qitch.Byte(dst, offset + 34, (byte) msg.Types.Length );

			EncodeSymbols( msg, offset + 35, dst );
			EncodeMarketdataTypes( msg, offset + 35 + GetSymbolsLength(msg), dst );

			return dst;
		}

		private int GetSymbolsLength(SubscribeRequest data) 
		{
			return 26 * data.Symbols.Length;
		}

		private int GetMarketdataTypesLength(SubscribeRequest data) 
		{
			return data.Types.Length;
		}

		private void EncodeSymbols( SubscribeRequest data , int offset, byte[] dst) 
		{
			for(int i = 0; i < data.Symbols.Length; i++ ) 
			{
				Qitch.Symbol(dst, offset + i*26, data.Symbols[i]);
			}
		}

		private void EncodeMarketdataTypes( SubscribeRequest data , int offset, byte[] dst) 
		{
			for(int i = 0; i < data.Types.Length; i++ ) 
			{
				Qitch.Marketdatatype(dst, offset + i, data.Types[i]);
			}
		}
	}
}
