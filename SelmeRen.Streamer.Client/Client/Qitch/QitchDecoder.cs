/*
 * Turns raw stream bytes into wrapped messages. Its BlockDecoder, built with a fixed set of data
 * decoders, buffers bytes and returns decoded messages tagged with their block. Decode feeds it
 * the input in chunks that fit its buffer, then wraps each message alone as a BinaryMessage or
 * groups messages of one block into a MessageBlock. The BlockDecoder keeps partial data and state
 * between calls, so one instance must receive a stream's bytes in order.
 */
using System.Collections.Generic; 
using System.Linq;

using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;

using SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder;
using SelmeRen.Streamer.Client.Qitch.DataDecoder;
using SelmeRen.Streamer.Client.Qitch.Decoder;

using SelmeRen.Streamer.SMessage;

namespace SelmeRen.Streamer.Client.Qitch
{
	internal class QitchDecoder
	{	
		/// <summary>
		/// Holds buffered bytes and decoding state across Decode calls.
		/// </summary>
		private BlockDecoder decoder;

		/// <summary>
		/// buffersize becomes the BlockDecoder's buffer capacity, and a header or message decodes
		/// only once all of it is inside that buffer.
		/// </summary>
		public QitchDecoder(int buffersize)
		{
			// Each decoder is registered under its Type id, so two decoders with the same id would
			// make the builder throw.
			decoder = new BlockDecoder.Builder(buffersize)
				.Add(new HeartbeatDecoder())
				.Add(new SubscribeResponseDecoder())
				.Add(new UnsubscribeResponseDecoder())
				.Add(new ConnectResponseDecoder())
				.Add(new ConnectionCloseDecoder())
				.Add(new StatsResponseDecoder())
				.Add(new SlowConnectionDecoder())
				.Add(new InitialDataSentDecoder())
				.Add(new MissedDataSentDecoder())
				.Add(new ResubscribeMessageDecoder())
				.Add(new ExchangeSubscribeResponseDecoder())
				.Add(new ExchangeUnsubscribeResponseDecoder())
				.Add(new SubUnsubAlertResponseDecoder())
				.Add(new QuoteDecoder())
				.Add(new PriceDataDecoder())
				.Add(new LastSaleDecoder())
				.Add(new TradeDecoder())
				.Add(new BookOrderDecoder())
				.Add(new BookDeleteDecoder())
				.Add(new PurgeBookDecoder())
				.Add(new MMQuoteDecoder())
				.Add(new IntervalDecoder())
				.Add(new NethousePositionDecoder())
				.Add(new SymbolInfoDecoder())
				.Add(new SymbolStatusDecoder())
				.Add(new DerivativeInfoDecoder())
				.Add(new LimitUpLimitDownDecoder())
				.Add(new IVGreeksDecoder())
				.Add(new ImbalanceStatusDecoder())
				.Add(new AlertDecoder())
				.Build();
		}

		public List<IWrappedMessage> Decode(byte[] bytes) 
		{
			int bytesLeft = bytes.Length;

			List<IWrappedMessage> wrappedMessageList = new List<IWrappedMessage>();
			int offset = 0;
			while(bytesLeft > 0) 
			{
				// Add copies as much as fits and returns the count of bytes that did not fit.
				int notconsumed = decoder.Add(bytes, offset, bytesLeft);

				// For example, 5000 bytes with room for 4096 give notconsumed 904, so offset
				// becomes 4096 and bytesLeft 904 for the next pass.
				offset += ( bytesLeft - notconsumed );
				bytesLeft -= ( bytesLeft - notconsumed );

				List<DecodedStreamMessage> result = decoder.Decode();
				// No complete message is available yet. The loop continues while bytes remain,
				// otherwise it ends and the partial data stays buffered.
				if(result == null) 
				{
					continue;
				}

				// Messagecount counts the messages left in the block including this one, so 1
				// marks a message that ends its block. On its own, such a message becomes a plain
				// BinaryMessage.
				if(result.Count == 1 && result[0].Messagecount == 1) 
				{
					wrappedMessageList.Add(MessageImpl(result[0]));	
				}
				else if(result.Count > 1) 
				{
					for(int i = 0; i < result.Count; i++) 
					{
						if(result[i].Messagecount > 1) 
						{
							// A message with Messagecount n opens a run of up to n messages from
							// its block, capped at the entries left. For example, counts [1, 3, 2,
							// 1, 1] give a single message, a block of entries 1 to 3, then a
							// single message for entry 4.
							int count = System.Math.Min(result[i].Messagecount, result.Count - i);
							wrappedMessageList.Add(MessageBlockImpl(result.GetRange(i, count)));
							// Skips the rest of the run, and the loop increment moves to the entry
							// after it.
							i += count - 1;
						}
						else 
						{
							wrappedMessageList.Add(MessageImpl(result[i]));
						}
					}
				}
				else 
				{
					// This branch handles a lone message that does not end its block. Further
					// Decode calls on the bytes already buffered are gathered until one returns
					// null, and all of them go into one MessageBlock.
					List<DecodedStreamMessage> wm = new List<DecodedStreamMessage>();
					while(result != null) 
					{
						wm.AddRange(result);
						result = decoder.Decode();
					}
					wrappedMessageList.Add(MessageBlockImpl(wm));
				}
			}

			return wrappedMessageList;
		}

		private IWrappedMessage MessageBlockImpl(List<DecodedStreamMessage> messages) 
		{
			// Returns null for an empty group.
			if(messages == null || messages.Count == 0) 
			{
				return null;
			}

			List<IWrappedMessage> msgs = new List<IWrappedMessage>(messages.Count<DecodedStreamMessage>());
			foreach(DecodedStreamMessage msg in messages) 
			{
				msgs.Add(MessageImpl(msg));
			}

			// The sequence number is read from the BlockDecoder's current block at wrapping time.
			// The timestamp is the local clock, not a value from the stream.
			IWrappedMessage msgblock = new MessageBlock()
				.Sequencenumber(decoder.Blocksequencenumber())
				.Timestamp(UnixTimestamp.CurrentTimeMillis)
				.Encoding(SMessageCodec.Encoding.NONE)
				.Mimetype(SMessageCodec.Mimetype.QITCH)
				.Messages(msgs)		;

			return msgblock;
		}

		private IWrappedMessage MessageImpl(DecodedStreamMessage message) 
		{
			// The sequence number comes from the message's own block.
			BinaryMessage wrappedmessage = new BinaryMessage()
				.Sequencenumber(message.Blocksequencenumber)
				.Timestamp(UnixTimestamp.CurrentTimeMillis)
				.Encoding(SMessageCodec.Encoding.NONE)
				.Mimetype(SMessageCodec.Mimetype.QITCH)
				.Decodedpayload(message.Message)
			;

			// A response carries the id of the request it answers, and that id becomes the
			// wrapper's Id.
			if(message.Message is ResponseMessage) 
			{
				wrappedmessage.Id(((ResponseMessage)message.Message).RequestId);
			}

			return wrappedmessage;
		}
	}
}	
