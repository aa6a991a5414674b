/*
 * Turns one trade payload into a Trade by reading each field at a fixed offset from the payload
 * start. MessageDecoder calls Decode with that start, just past the message header, after picking
 * this decoder by its Type id.
 */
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
			// Timestamp opens the payload at offset itself. Price, Size, AccumulatedVolume and
			// Vwap all use the Dec8double reader. SequenceNumber and Flags use the 32-bit reader,
			// and MatchId uses the 64-bit one. Buyer and seller ids share the Mmid reader at their
			// own offsets.
			return new Trade(){Timestamp=Qitch.Timestamp(src, offset), LocateCode=(Qitch.Locatecode(src, offset + MarketDataDefinition.TradeDef.SYMBOL_OFFSET)), Price=(Qitch.Dec8double(src, offset + MarketDataDefinition.TradeDef.PRICE_OFFSET)), Size=(Qitch.Dec8double(src, offset + MarketDataDefinition.TradeDef.DECIMALSIZE_OFFSET)), Indicator=Qitch.Asciichar(src, offset + MarketDataDefinition.TradeDef.INDICATOR_OFFSET), Tick=Qitch.Tick(src, offset + MarketDataDefinition.TradeDef.TICK_OFFSET), AccumulatedVolume=(Qitch.Dec8double(src, offset + MarketDataDefinition.TradeDef.DECIMALACCUMULATEDVOLUME_OFFSET)), SequenceNumber=(Qitch.Int32(src, offset + MarketDataDefinition.TradeDef.SEQUENCENUMBER_OFFSET)), Flags=(Qitch.Int32(src, offset + MarketDataDefinition.TradeDef.FLAGS_OFFSET)), BuyerId=Qitch.Mmid(src, offset + MarketDataDefinition.TradeDef.BUYERMMID_OFFSET), SellerId=Qitch.Mmid(src, offset + MarketDataDefinition.TradeDef.SELLERMMID_OFFSET), RangeIndicator=Qitch.Rangeindicator(src, offset + MarketDataDefinition.TradeDef.RANGEINDICATOR_OFFSET), MatchId=(Qitch.Int64(src, offset + MarketDataDefinition.TradeDef.MATCHID_OFFSET)), Vwap=(Qitch.Dec8double(src, offset + MarketDataDefinition.TradeDef.VWAP_OFFSET)), Excode=Qitch.Excode(src, offset + MarketDataDefinition.TradeDef.EXCODE_OFFSET), };
		}
		/// <summary>
		/// This id must be unique among the decoders registered with MessageDecoder.Builder.
		/// </summary>
		public int Type() 
		{
			return MarketDataDefinition.TradeDef.TYPEID;
		}
	}
}
