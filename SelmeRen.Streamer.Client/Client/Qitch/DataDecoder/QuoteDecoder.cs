/*
 * Builds a Quote from one quote payload by reading each field at a fixed distance from the payload
 * start. MessageDecoder chooses this decoder by matching the message header's type with the id
 * that Type returns.
 */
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

		/// <summary>
		/// offset is the first payload byte, already past the message header, because
		/// MessageDecoder.Decode adds the header length before calling.
		/// </summary>
		public StreamMessage Decode(byte[] src, int offset, int length) 
		{
			// The timestamp is read at offset itself, so it opens the payload. Every other field
			// sits at its QuoteDef constant from there.
			return new Quote(){LocateCode=(Qitch.Locatecode(src, offset + MarketDataDefinition.QuoteDef.SYMBOL_OFFSET)), Timestamp=Qitch.Timestamp(src, offset), AskCondition=Qitch.Asciichar(src, offset + MarketDataDefinition.QuoteDef.ASKCONDITION_OFFSET), AskExcode=Qitch.Excode(src, offset + MarketDataDefinition.QuoteDef.ASKEXCODE_OFFSET), AskPrice=(Qitch.Dec8double(src, offset + MarketDataDefinition.QuoteDef.ASKPRICE_OFFSET)), AskSize=(Qitch.Dec8double(src, offset + MarketDataDefinition.QuoteDef.DECIMALASKSIZE_OFFSET)), BidCondition=Qitch.Asciichar(src, offset + MarketDataDefinition.QuoteDef.BIDCONDITION_OFFSET), BidExcode=Qitch.Excode(src, offset + MarketDataDefinition.QuoteDef.BIDEXCODE_OFFSET), BidPrice=(Qitch.Dec8double(src, offset + MarketDataDefinition.QuoteDef.BIDPRICE_OFFSET)), BidSize=(Qitch.Dec8double(src, offset + MarketDataDefinition.QuoteDef.DECIMALBIDSIZE_OFFSET)), Indicator=Qitch.Asciichar(src, offset + MarketDataDefinition.QuoteDef.INDICATOR_OFFSET), SharesPerSizeUnit=(Qitch.Int32(src, offset + MarketDataDefinition.QuoteDef.SHARESPERSIZEUNIT_OFFSET)), };
		}
		/// <summary>
		/// MessageDecoder.Builder keys its dictionary by this id, so registering two decoders with
		/// the same id makes Dictionary.Add throw.
		/// </summary>
		public int Type() 
		{
			return MarketDataDefinition.QuoteDef.TYPEID;
		}
	}
}
