/*
 * Exercises the binary ("application/qitch") path end to end. The first two tests open a
 * MarketdataStream against a server from StandIn.Start and read what the stream's OnMessage
 * callback puts into a shared queue. The other tests feed hand-built byte blocks from Wire
 * straight into QitchDecoder, BlockDecoder or ByteWhitespacePaddingRemover. Wire writes a payload
 * at fixed offsets, Wire.Message wraps it with a type number and Wire.Block frames one or more
 * messages under a sequence number, so each decoder test controls every byte it decodes. xUnit
 * creates a new instance for each test, so the received queue starts empty every time.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Qitch;
using SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder;
using SelmeRen.Streamer.Client.Util;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.SMessage;
using StreamerServer;
using Xunit;

namespace SelmeRen.Tests
{
    public class BinaryStreamTests
    {
        private static readonly MarketdataType[] L1 = { MarketdataType.Quote_L1, MarketdataType.PriceData };
        /// <summary>
        /// Filled from the stream callback. ConcurrentQueue enumerates a snapshot, so the LINQ
        /// polling below can run while messages are still being added.
        /// </summary>
        private readonly ConcurrentQueue<MarketdataMessage> received = new ConcurrentQueue<MarketdataMessage>();

        private MarketdataStream Open(StandInServer server)
        {
            MarketdataStream stream = StandIn.Open(server, new StreamConfig().Format("application/qitch"));
            // Setting the callback here, before any Subscribe call in the tests, routes every
            // message that follows a subscription into received.
            stream.OnMessage = received.Enqueue;
            return stream;
        }

        [Fact]
        public void BinaryStreamSubscribesStreamsUnsubscribesAndCounts()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = Open(server);

                // "NOPE" is expected to be rejected and the other two accepted. The response has
                // one entry per valid symbol and requested type, so 2 symbols × the 2 types in L1
                // give the 4 entries asserted next, in request order.
                SubscribeResponse response = stream.Subscribe(new[] { "AAPL", "MSFT", "NOPE" }, L1);
                Assert.Equal(new[] { "AAPL Quote_L1", "AAPL PriceData", "MSFT Quote_L1", "MSFT PriceData" },
                    response.Subscribed.Select(e => e.Symbol + " " + e.Marketdatatype));
                Assert.Equal(new[] { "NOPE" }, response.InvalidSymbols);

                // Waits for data from both symbols. The queue can hold other messages as well, so
                // each lookup filters by type and symbol instead of relying on position.
                Assert.True(StandIn.Until(() => received.OfType<Quote>().Any(q => q.Symbol == "MSFT") && received.OfType<PriceData>().Any(p => p.Symbol == "AAPL")));
                Quote quote = received.OfType<Quote>().First(q => q.Symbol == "MSFT");
                Assert.Equal(new double?[] { 370.12, 100, 370.2, 400 }, new[] { quote.BidPrice, quote.BidSize, quote.AskPrice, quote.AskSize });
                Assert.Equal(1700000000200, quote.Timestamp);
                PriceData price = received.OfType<PriceData>().First(p => p.Symbol == "AAPL");
                Assert.Equal(new double?[] { 189.52, 188, 1250000, 100 }, new[] { price.Last, price.PreviousClose, price.AccumulatedVolume, price.LastTradeSize });
                // Counts symbols rather than symbol/type pairs: 2 here, against the 4 subscription
                // entries above.
                Assert.Equal(2, stream.GetSessionStats().NumberOfSubscribedSymbolsL1);

                UnsubscribeResponse unsubscribed = stream.Unsubscribe(new[] { "AAPL", "MSFT" }, L1);
                // Unsubscribing the same 2 symbols × 2 types returns all 4 pairs.
                Assert.Equal(4, unsubscribed.Unsubscribed.Count);
                // Stopped gets the received count as its probe, and the assertion expects it to
                // succeed once both symbols are unsubscribed.
                Assert.True(StandIn.Stopped(() => received.Count));
                Assert.Equal(0, stream.GetSessionStats().NumberOfSubscribedSymbolsL1);

                stream.Close();
                // The state is polled until it reaches CLOSED, so the test does not require it to
                // hold at the moment Close returns.
                Assert.True(StandIn.Until(() => stream.State == STATE.CLOSED));
            }
        }

        [Fact]
        public void ExchangeTradesAndAlertsArriveInBinary()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = Open(server);
                stream.Subscribe(new[] { "AAPL" }, new[] { MarketdataType.Quote_L1 });

                // The exchange subscription reports success as code 200, and the alert call echoes
                // back the operation it was given.
                Assert.Equal(200, stream.SubscribeExchange("NSD", new MarketdataStream.ExchangeSubscriptionOptions()).Code);
                Assert.Equal("subscribe", stream.SubUnsubAlert("subscribe", new MarketdataStream.AlertSubscriptionOptions()).Operation);

                Assert.True(StandIn.Until(() => received.OfType<Trade>().Any() && received.OfType<Alert>().Any()));
                Trade trade = received.OfType<Trade>().First();
                Assert.Equal("AAPL", trade.Symbol);
                Assert.Equal(189.53, trade.Price);
                Assert.Equal(9001, trade.MatchId);
                Alert alert = received.OfType<Alert>().First();
                Assert.Equal(42, alert.AlertId);
                Assert.Equal(190.5, alert.TriggerValue);
                stream.Close();
            }
        }

        private static Wire Heartbeat(long timestamp)
        {
            // An 8-byte payload with only the timestamp at offset 0. Wrapped as message type 101
            // it decodes to a Heartbeat, and the tests below use its timestamp to show order.
            return new Wire(8, true).Long(0, timestamp);
        }

        [Fact]
        public void BlockOfSeveralMessagesYieldsAllInOrder()
        {
            QitchDecoder decoder = new QitchDecoder(4096);
            // Three heartbeats with timestamps 1, 2 and 3 in one block with sequence number 1.
            byte[] block = Wire.Block(1, Wire.Message(101, Heartbeat(1)), Wire.Message(101, Heartbeat(2)), Wire.Message(101, Heartbeat(3)));

            List<StreamMessage> messages = Wire.Decode(decoder, block);

            // Cast<Heartbeat> throws on any other message type, so this also checks that nothing
            // else came out.
            Assert.Equal(new long[] { 1, 2, 3 }, messages.Cast<Heartbeat>().Select(h => h.Timestamp));
        }

        [Fact]
        public void MessageSplitAcrossReadsComesOutOnceWithTheWholeMessagesAfterIt()
        {
            QitchDecoder decoder = new QitchDecoder(4096);
            // The payload alone is 226 bytes, so the 200-byte first read below holds only part of
            // the first block, and the decoder has nothing complete to return yet.
            Wire price = new Wire(226, true).Long(0, 1700000000000).Dec8(12, 101.5).Long(60, long.MinValue).Long(114, long.MinValue).Long(146, long.MinValue);
            byte[] bytes = Wire.Block(1, Wire.Message(2, price)).Concat(Wire.Block(2, Wire.Message(101, Heartbeat(2))))
                .Concat(Wire.Block(3, Wire.Message(101, Heartbeat(3)))).ToArray();

            // Both reads go to the same decoder. It must keep the first 200 bytes until the second
            // read completes the block. The split PriceData then comes out first, followed by the
            // heartbeats from blocks 2 and 3.
            List<StreamMessage> first = Wire.Decode(decoder, bytes.Take(200).ToArray());
            List<StreamMessage> rest = Wire.Decode(decoder, bytes.Skip(200).ToArray());

            Assert.Empty(first);
            Assert.Equal(3, rest.Count);
            Assert.Equal(101.5, ((PriceData)rest[0]).Last);
            Assert.Equal(new long[] { 2, 3 }, rest.Skip(1).Cast<Heartbeat>().Select(h => h.Timestamp));
        }

        [Fact]
        public void BlockAddedInTwoPiecesBeforeDecodingComesOutWhole()
        {
            // The decoder is built with only the heartbeat message decoder, which is enough for a
            // block of two heartbeats.
            BlockDecoder decoder = new BlockDecoder.Builder(4096).Add(new HeartbeatDecoder()).Build();
            byte[] block = Wire.Block(1, Wire.Message(101, Heartbeat(7)), Wire.Message(101, Heartbeat(8)));
            // Adds the first 12 bytes and then the rest. Decode runs only after both, so it sees
            // the complete block.
            decoder.Add(block, 0, 12);
            decoder.Add(block, 12, block.Length - 12);

            // Decode yields wrapped entries, and the decoded message is read through .Message.
            Assert.Equal(new long[] { 7, 8 }, decoder.Decode().Select(m => ((Heartbeat)m.Message).Timestamp));
        }

        [Fact]
        public void BlockLengthAndSequenceWithTheHighBitSetAreUnsigned()
        {
            // 0x80000001 has bit 31 set, so read as a signed 32-bit value it would be -2147483647.
            // Getting back the positive long 2147483649 shows the sequence is read unsigned.
            IWrappedMessage message = Assert.Single(new QitchDecoder(4096).Decode(Wire.Block(0x80000001L, Wire.Message(101, Heartbeat(1)))));
            Assert.Equal(0x80000001L, message.Sequencenumber());

            // The Length writer's result feeds the Sequence writer, and the resulting header must
            // give back length 40000 and sequence 0x80000001 through the matching readers.
            byte[] header = BlockHeader.Sequence(BlockHeader.Length(new byte[BlockHeader.LENGTH], 0, 40000), 0, 0x80000001L);
            Assert.Equal(new long[] { 40000, 0x80000001L }, new long[] { BlockHeader.Length(header, 0), BlockHeader.Sequence(header, 0) });
        }

        [Fact]
        public void PaddingBeforeTheTrackingIdIsRemoved()
        {
            List<byte[]> forwarded = new List<byte[]>();
            ByteWhitespacePaddingRemover remover = new ByteWhitespacePaddingRemover(forwarded.Add);
            // The first chunk is only spaces and a newline, so nothing is forwarded. The second
            // chunk's leading space and newline are dropped too, and only "t1|" goes on, as a
            // single forwarded array.
            remover.OnBytes(Encoding.ASCII.GetBytes("  \n"));
            remover.OnBytes(Encoding.ASCII.GetBytes(" \nt1|"));

            Assert.Equal("t1|", Encoding.ASCII.GetString(Assert.Single(forwarded)));
        }

        [Fact]
        public void MissedDataSentIsDecoded()
        {
            // The 12-byte payload holds the timestamp as a long at offset 0 and the request id as
            // an int at offset 8 (8 + 4 = 12), sent as message type 113.
            List<StreamMessage> messages = Wire.Decode(new QitchDecoder(4096),
                Wire.Block(1, Wire.Message(113, new Wire(12, true).Long(0, 1700000000000).Int(8, 7))));

            MissedDataSent missed = Assert.IsType<MissedDataSent>(Assert.Single(messages));
            Assert.Equal(1700000000000, missed.Timestamp);
            Assert.Equal(7, missed.RequestId);
        }

        [Fact]
        public void PreMarketPercentChangeFollowsThePreMarketLast()
        {
            // The base value 100 at offset 20 and 105 at offset 122 give (105 - 100) / 100 = 5
            // percent. The 7 at offset 138 is not what the percentage follows. Offset 114 carries
            // a timestamp here instead of the long.MinValue used in the split-read test.
            Wire price = new Wire(226, true).Long(0, 1700000000000).Dec8(20, 100).Long(60, long.MinValue)
                .Long(114, 1700000000000).Dec8(122, 105).Dec8(138, 7).Long(146, long.MinValue);

            PriceData data = (PriceData)Assert.Single(Wire.Decode(new QitchDecoder(4096), Wire.Block(1, Wire.Message(2, price))));

            Assert.Equal(105, data.PreMarketLast);
            Assert.Equal(5f, data.PreMarketPercentChange);
        }
    }
}
