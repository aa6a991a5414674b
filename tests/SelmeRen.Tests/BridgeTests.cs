/*
 * Drives SelmeRenStreamer, a callback-based bridge, against a server from StandIn.Start. Login
 * passes the server address, a sid and three callbacks that feed the queues below. Symbols are
 * queued with Subscribe or Unsubscribe and then sent by ProcessSubscriptions, whose return code
 * the tests check: 200 on success, 401 for an empty sid, 423 after Logout, and minus the symbol
 * limit when that limit is reached. Fields without data come back as
 * SelmeRenStreamer.INVALID_DATA.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;
using SelmeRenBridge;
using StreamerServer;
using Xunit;

namespace SelmeRen.Tests
{
    public class BridgeTests
    {
        private const double INVALID = SelmeRenStreamer.INVALID_DATA;

        /// <summary>
        /// The quote, price and error callbacks handed to Login. ConcurrentQueue lets the test
        /// thread query them while the bridge is adding to them.
        /// </summary>
        private readonly ConcurrentQueue<QuoteResponse> quotes = new ConcurrentQueue<QuoteResponse>();
        private readonly ConcurrentQueue<PriceDataResponse> prices = new ConcurrentQueue<PriceDataResponse>();
        private readonly ConcurrentQueue<string> errors = new ConcurrentQueue<string>();

        /// <summary>
        /// Every bridge made by this helper shares the same queues, so in a test that logs in twice
        /// the queues mix the output of both bridges.
        /// </summary>
        private SelmeRenStreamer Login(StandInServer server, string sid = "sid-1")
        {
            SelmeRenStreamer bridge = new SelmeRenStreamer();
            bridge.Login("localhost:" + server.Port, sid, quotes.Enqueue, prices.Enqueue, errors.Enqueue);
            return bridge;
        }

        [Fact]
        public void SubscribedSymbolsStreamQuotesAndPriceDataToTheCallbacks()
        {
            using (StandInServer server = StandIn.Start())
            {
                SelmeRenStreamer bridge = Login(server);
                bridge.Subscribe("AAPL");
                bridge.Subscribe("MSFT");
                bridge.Subscribe("IBM");

                Assert.Equal(200, bridge.ProcessSubscriptions());
                // Waits for price data from all 3 symbols and a quote for the first one before
                // reading single entries.
                Assert.True(StandIn.Until(() => prices.Select(p => p.symbol).Distinct().Count() == 3 && quotes.Any(q => q.symbol == "AAPL")));

                QuoteResponse quote = quotes.First(q => q.symbol == "AAPL");
                Assert.Equal(1700000000100, quote.timestamp);
                Assert.Equal(189.5, quote.bid);
                Assert.Equal(300, quote.bidsize);
                Assert.Equal(189.55, quote.ask);
                Assert.Equal(200, quote.asksize);

                PriceDataResponse regular = prices.First(p => p.symbol == "AAPL");
                // For this symbol only last holds a price, and lastPre and lastPost are INVALID.
                // The next two symbols mirror this with only the pre-market and only the
                // post-market field set.
                Assert.Equal(new[] { 189.52, INVALID, INVALID }, new[] { regular.last, regular.lastPre, regular.lastPost });
                Assert.Equal(100, regular.tradesize);
                Assert.Equal(1700000000400, regular.tradetime);
                Assert.Equal(188.5, regular.open);
                Assert.Equal(188, regular.prevclose);
                Assert.Equal(1250000, regular.volume);

                PriceDataResponse pre = prices.First(p => p.symbol == "MSFT");
                Assert.Equal(new[] { INVALID, 369.75, INVALID }, new[] { pre.last, pre.lastPre, pre.lastPost });
                // Alongside lastPre the trade size is 1.0 and change stays INVALID. The
                // post-market case below expects the same trade size.
                Assert.Equal(1.0, pre.tradesize);
                Assert.Equal(1699990000000, pre.tradetime);
                Assert.Equal(INVALID, pre.change);

                PriceDataResponse post = prices.First(p => p.symbol == "IBM");
                Assert.Equal(new[] { INVALID, INVALID, 150.4 }, new[] { post.last, post.lastPre, post.lastPost });
                Assert.Equal(1.0, post.tradesize);
                Assert.Equal(1700030000000, post.tradetime);
                bridge.Logout();
            }
        }

        [Fact]
        public void WhenNoSymbolIsAvailableProcessSubscriptionsReturnsMinusTheLimitAndDropsThePending()
        {
            // With a limit of 2 symbols, the first two subscriptions fit.
            using (StandInServer server = StandIn.Start(o => o.SymbolLimit = 2))
            {
                SelmeRenStreamer bridge = Login(server);
                bridge.Subscribe("AAPL");
                bridge.Subscribe("MSFT");
                Assert.Equal(200, bridge.ProcessSubscriptions());

                bridge.Subscribe("IBM");
                // The third symbol exceeds the limit, so the call returns -2, which is minus the
                // limit. The next call returns 200 because the rejected symbol is no longer
                // pending.
                Assert.Equal(-2, bridge.ProcessSubscriptions());
                Assert.Equal(200, bridge.ProcessSubscriptions());
                // Gives the server 700 ms in which any data for the dropped symbol would have
                // arrived, and none must appear.
                Thread.Sleep(700);
                Assert.DoesNotContain(prices, p => p.symbol == "IBM");
                bridge.Logout();
            }
        }

        [Fact]
        public void UnsubscribeStopsTheSymbolsData()
        {
            using (StandInServer server = StandIn.Start())
            {
                SelmeRenStreamer bridge = Login(server);
                bridge.Subscribe("AAPL");
                Assert.Equal(200, bridge.ProcessSubscriptions());
                Assert.True(StandIn.Until(() => quotes.Any()));

                bridge.Unsubscribe("AAPL");
                Assert.Equal(200, bridge.ProcessSubscriptions());
                // After the only symbol is unsubscribed, the quote count is handed to Stopped,
                // which the test expects to succeed.
                Assert.True(StandIn.Stopped(() => quotes.Count));
                bridge.Logout();
            }
        }

        [Fact]
        public void RefusedSidGivesTheCodeAndStreamErrorsReachTheErrorCallback()
        {
            using (StandInServer server = StandIn.Start())
            {
                // An empty sid makes ProcessSubscriptions return 401.
                SelmeRenStreamer refused = Login(server, "");
                refused.Subscribe("AAPL");
                Assert.Equal(401, refused.ProcessSubscriptions());

                SelmeRenStreamer bridge = Login(server);
                bridge.Subscribe("AAPL");
                Assert.Equal(200, bridge.ProcessSubscriptions());
                // Closing the server's connections with code 503 must reach the error callback
                // with text containing "503" and leave Connected false.
                server.CloseConnections(503, "maintenance");
                Assert.True(StandIn.Until(() => errors.Any(e => e.Contains("503"))));
                Assert.False(bridge.Connected);
            }
        }

        [Fact]
        public void AfterLogoutProcessSubscriptionsReturns423()
        {
            using (StandInServer server = StandIn.Start())
            {
                SelmeRenStreamer bridge = Login(server);
                bridge.Subscribe("AAPL");
                Assert.Equal(200, bridge.ProcessSubscriptions());

                bridge.Logout();
                // Once logged out, ProcessSubscriptions returns 423 instead of 200.
                Assert.Equal(423, bridge.ProcessSubscriptions());
            }
        }
    }
}
