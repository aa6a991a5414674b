/*
 * Tests the text streaming path of MarketdataStream: open and close state changes, SID checks,
 * subscribe and unsubscribe results and the data they start or stop, session stats, and error
 * delivery when the server closes the connection. Most tests run against a server from
 * StandIn.Start. The last tests call internal pieces directly: AtmosphereFrameDecoder, the private
 * inner Stream read by reflection, and the SMessage build and parse pair.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Atmosphere;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.SMessage;
using StreamerServer;
using Xunit;

namespace SelmeRen.Tests
{
    public class TextStreamTests
    {
        private static readonly MarketdataType[] L1 = { MarketdataType.Quote_L1, MarketdataType.PriceData };

        [Fact]
        public void OpenAndCloseFollowTheStates()
        {
            using (StandInServer server = StandIn.Start())
            {
                ConcurrentQueue<STATE> states = new ConcurrentQueue<STATE>();
                // The stream is made with StreamerAPI.Create, not StandIn.Open, so OnStateChange
                // can be attached before Open and the OPENING change is recorded. Only the target
                // state of each change is queued.
                MarketdataStream stream = StreamerAPI.Create(new StreamConfig());
                stream.OnStateChange = (from, to) => states.Enqueue(to);

                stream.Open(StandIn.Url(server), new SidCredentials("sid-1"));
                Assert.Equal(STATE.OPEN, stream.State);

                stream.Close();
                Assert.Equal(STATE.CLOSED, stream.State);
                Assert.Equal(new[] { STATE.OPENING, STATE.OPEN, STATE.CLOSING }, states.Take(3));
                Assert.True(StandIn.Until(() => stream.State == STATE.CLOSED && states.Last() == STATE.CLOSED));
            }
        }

        [Fact]
        public void OpenWithoutSidIsRefused()
        {
            using (StandInServer server = StandIn.Start())
            {
                // An empty SID must make opening fail with a StreamException whose message
                // includes the 401 status.
                StreamException e = Assert.Throws<StreamException>(() => StandIn.Open(server, null, new SidCredentials("")));
                Assert.Contains("401", e.Message);
            }
        }

        [Fact]
        public void SubscribeGivesEntitlementsAndTheFeedsData()
        {
            using (StandInServer server = StandIn.Start())
            {
                ConcurrentQueue<MarketdataMessage> received = new ConcurrentQueue<MarketdataMessage>();
                MarketdataStream stream = StandIn.Open(server);
                stream.OnMessage = received.Enqueue;

                SubscribeResponse response = stream.Subscribe(new[] { "AAPL", "MSFT", "NOPE" }, L1);

                Assert.Equal(200, response.Code);
                Assert.Equal(new[] { "AAPL Quote_L1", "AAPL PriceData", "MSFT Quote_L1", "MSFT PriceData" },
                    response.Subscribed.Select(e => e.Symbol + " " + e.Marketdatatype));
                Assert.All(response.Subscribed, e => Assert.Equal(StreamEntitlementType.RT, e.Entitlement));
                // NOPE is expected in InvalidSymbols and not in RejectedSymbols, which stays
                // empty.
                Assert.Equal(new[] { "NOPE" }, response.InvalidSymbols);
                Assert.Empty(response.RejectedSymbols);

                Assert.True(StandIn.Until(() => received.OfType<Quote>().Any(q => q.Symbol == "MSFT") && received.OfType<PriceData>().Any(p => p.Symbol == "AAPL")));
                Quote quote = received.OfType<Quote>().First(q => q.Symbol == "MSFT");
                Assert.Equal(370.12, quote.BidPrice);
                Assert.Equal(100, quote.BidSize);
                Assert.Equal(370.2, quote.AskPrice);
                Assert.Equal(400, quote.AskSize);
                Assert.Equal("BAT", quote.AskExcode);
                Assert.Equal(1700000000200, quote.Timestamp);
                PriceData price = received.OfType<PriceData>().First(p => p.Symbol == "AAPL");
                Assert.Equal(189.52, price.Last);
                Assert.Equal(188, price.PreviousClose);
                Assert.Equal(1250000, price.AccumulatedVolume);
                Assert.Equal(100, price.LastTradeSize);
                Assert.Equal(1700000000400, price.LastTradeTime);
                // Symbols holding a backslash or a tab must come back as invalid, in the order
                // they were given.
                Assert.Equal(new[] { "A\\B", "C\tD" }, stream.Subscribe(new[] { "A\\B", "C\tD" }, L1).InvalidSymbols);
                stream.Close();
            }
        }

        [Fact]
        public void UnsubscribeListsTheEntitlementsAndStopsTheData()
        {
            using (StandInServer server = StandIn.Start())
            {
                ConcurrentQueue<MarketdataMessage> received = new ConcurrentQueue<MarketdataMessage>();
                MarketdataStream stream = StandIn.Open(server);
                stream.OnMessage = received.Enqueue;
                stream.Subscribe(new[] { "AAPL" }, L1);
                // Waiting for data first means the stop check after unsubscribing measures data
                // that stopped, not data that never started.
                Assert.True(StandIn.Until(() => received.Count > 0));

                UnsubscribeResponse response = stream.Unsubscribe(new[] { "AAPL" }, L1);

                Assert.Equal(new[] { "AAPL Quote_L1", "AAPL PriceData" }, response.Unsubscribed.Select(e => e.Symbol + " " + e.Marketdatatype));
                Assert.True(StandIn.Stopped(() => received.Count));
                stream.Close();
            }
        }

        [Fact]
        public void SessionStatsFollowTheSubscriptions()
        {
            using (StandInServer server = StandIn.Start(o => o.SymbolLimit = 10))
            {
                MarketdataStream stream = StandIn.Open(server);
                Assert.Equal(0, stream.GetSessionStats().NumberOfSubscribedSymbolsL1);

                stream.Subscribe(new[] { "AAPL", "MSFT" }, L1);
                StatsResponse stats = stream.GetSessionStatsAsync().Result;

                Assert.Equal(2, stats.NumberOfSubscribedSymbolsL1);
                // With the symbol limit at 10 and two symbols subscribed, 10 - 2 = 8 symbols stay
                // available.
                Assert.Equal(8, stats.NumberOfAvailableSymbolsL1);
                Assert.Equal(1, stats.NumberOfOpenedConnections);
                stream.Close();
            }
        }

        [Fact]
        public void SubscribeWithoutSymbolsThrows()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = StandIn.Open(server);
                Assert.Throws<ArgumentException>(() => stream.Subscribe(new string[0], L1));
                stream.Close();
            }
        }

        [Fact]
        public void CharactersSplitAcrossReadsKeepTheFramesWhole()
        {
            using (StandInServer server = StandIn.Start())
            {
                ConcurrentQueue<Exception> errors = new ConcurrentQueue<Exception>();
                // A read buffer of 1 makes the non-ASCII character in the close reason span more
                // than one read, per the test name. The error text must still hold the reason
                // intact.
                MarketdataStream stream = StandIn.Open(server, new StreamConfig().Transport(new HttpStreamingTransportConfig().ReadBufferSize(1)));
                stream.OnError = errors.Enqueue;

                server.CloseConnections(503, "Börse geschlossen");

                Assert.True(StandIn.Until(() => errors.Any(e => e.Message.Contains("503 Börse geschlossen"))));
            }
        }

        [Fact]
        public void FrameWithoutContentIsPassedOver()
        {
            // Each frame is a length, a bar and that many characters. "0|" is a zero-length frame
            // and yields nothing, "3|abc" yields abc, and "2|de" yields de.
            Assert.Equal(new[] { "abc", "de" }, new AtmosphereFrameDecoder().Decode("0|3|abc2|de".ToCharArray(), 0).Select(f => new string(f)));
        }

        [Fact]
        public void ServerIsNotUpWhenThePingFails()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = StandIn.Open(server);
                // The private field name "stream" is read by reflection, so renaming it breaks
                // this test.
                Stream inner = (Stream)typeof(MarketdataStream).GetField("stream", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(stream);
                Assert.False(inner.isServerUp());
                stream.Close();
            }
        }

        [Fact]
        public void SMessageGetParsesBackWithSet()
        {
            SMessage built = new SMessage();
            // Set(null) is called before the fields are assigned, so Get builds a new frame from
            // those fields.
            built.Set(null);
            built.SequenceNumber = 12;
            built.Timestamp = 1700000000000;
            built.Encoding = SMessageCodec.Encoding.NONE;
            built.Mimetype = SMessageCodec.Mimetype.JSON;
            built.Payload = "{\"@T\":\"C12\",\"id\":0}".ToCharArray();
            built.Id = 3;
            char[] frame = built.Get();

            SMessage parsed = new SMessage();
            parsed.Set(frame);

            Assert.Equal(12, parsed.SequenceNumber);
            Assert.Equal(1700000000000, parsed.Timestamp);
            Assert.Equal((ushort)3, parsed.Id);
            Assert.Equal(SMessageCodec.Encoding.NONE, parsed.Encoding);
            Assert.Equal(SMessageCodec.Mimetype.JSON, parsed.Mimetype);
            Assert.Equal("{\"@T\":\"C12\",\"id\":0}", new string(parsed.Get(), parsed.PayloadOffset, parsed.PayloadLength));
            // Built and parsed messages must place the payload at the same offset, which shows
            // both wrote the same header.
            Assert.Equal(built.PayloadOffset, parsed.PayloadOffset);

            parsed.SequenceNumber = 13;
            // The rebuilt frame reflects the changed sequence number. Its fields are bar-separated
            // in this order: D, sequence, timestamp, id, encoding letter, mimetype letter,
            // payload.
            Assert.Equal("D|13|1700000000000|3|N|J|{\"@T\":\"C12\",\"id\":0}", new string(parsed.Get()));
        }
    }
}
