/*
 * Tests the request and reply side of MarketdataStream against a local server started by
 * StandIn.Start, whose options lambda can set limits such as entitlements per subscription or the
 * auth port. Most tests open a stream through StandIn.Open and set OnMessage before sending any
 * request. They then check response codes or lists, and check data that arrives later through
 * StandIn.Until or StandIn.Stopped. Sync and Async forms of several requests are mixed so both
 * paths are covered, with .Result blocking on the returned task. One test reaches private tracker
 * types by reflection, so it depends on their exact type and method names.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using StreamerServer;
using Xunit;

namespace SelmeRen.Tests
{
    public class StreamRequestsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the test class for each test, so every test starts with
        /// an empty queue. A concurrent queue lets the OnMessage callback enqueue while the test
        /// thread enumerates it.
        /// </summary>
        private readonly ConcurrentQueue<MarketdataMessage> received = new ConcurrentQueue<MarketdataMessage>();

        [Fact]
        public void SubscribedExchangeSendsItsTradesUntilUnsubscribed()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = StandIn.Open(server);
                stream.OnMessage = received.Enqueue;
                // The default options object goes to the unsubscribe calls, while the subscribe
                // calls pass null, so both argument forms are exercised.
                MarketdataStream.ExchangeSubscriptionOptions options = new MarketdataStream.ExchangeSubscriptionOptions();

                Assert.Equal(200, stream.SubscribeExchange("NSD", null).Code);
                // At least two trades are awaited so that the symbol check on the next line covers
                // more than a single message.
                Assert.True(StandIn.Until(() => received.OfType<Trade>().Count() >= 2));
                Assert.All(received.OfType<Trade>(), t => Assert.Equal("AAPL", t.Symbol));
                // The field values below are the ones the test expects the local server to send
                // for the first trade on this exchange.
                Trade trade = received.OfType<Trade>().First();
                Assert.Equal("NSD", trade.Excode);
                Assert.Equal(189.53, trade.Price);
                Assert.Equal(200, trade.Size);
                Assert.Equal(77, trade.SequenceNumber);
                Assert.Equal("GSCO", trade.BuyerId);
                Assert.Equal(9001, trade.MatchId);

                Assert.Equal(200, stream.UnsubscribeExchange("NSD", options).Code);
                // The trade count is handed to StandIn.Stopped after unsubscribing; the test name
                // describes this as the exchange no longer sending trades.
                Assert.True(StandIn.Stopped(() => received.OfType<Trade>().Count()));

                Assert.Equal(200, stream.SubscribeExchangeAsync("NYE", null).Result.Code);
                // Every trade before this point was asserted to be for AAPL, so an IBM trade shows
                // that the NYE subscription took effect.
                Assert.True(StandIn.Until(() => received.OfType<Trade>().Any(t => t.Symbol == "IBM")));
                Assert.Equal(200, stream.UnsubscribeExchangeAsync("NYE", options).Result.Code);
                stream.Close();
            }
        }

        [Fact]
        public void AlertsArriveWhileSubscribed()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = StandIn.Open(server);
                stream.OnMessage = received.Enqueue;
                // The alert checked below is for AAPL, the same symbol subscribed here.
                stream.Subscribe(new[] { "AAPL" }, new[] { MarketdataType.Quote_L1 });
                MarketdataStream.AlertSubscriptionOptions options = new MarketdataStream.AlertSubscriptionOptions();

                // The alert response carries back the operation it was sent with, so the result is
                // compared to "subscribe" and later to "unsubscribe".
                Assert.Equal("subscribe", stream.SubUnsubAlert("subscribe", options).Operation);
                Assert.True(StandIn.Until(() => received.OfType<Alert>().Any()));
                Alert alert = received.OfType<Alert>().First();
                Assert.Equal("AAPL", alert.Symbol);
                Assert.Equal(42, alert.AlertId);
                Assert.Equal(190.5, alert.TriggerValue);
                Assert.Equal(1700000003000, alert.Timestamp);

                Assert.Equal("unsubscribe", stream.SubUnsubAlertAsync("unsubscribe", options).Result.Operation);
                Assert.True(StandIn.Stopped(() => received.OfType<Alert>().Count()));
                stream.Close();
            }
        }

        [Fact]
        public void OrderBookSubscriptionSplitByTheEntitlementLimitCombinesTheResponses()
        {
            // The server is limited to 4 entitlements per subscription, which the test name ties
            // to the order-book request being split into parts.
            using (StandInServer server = StandIn.Start(o => o.MaxEntitlementsPerSubscription = 4))
            {
                MarketdataStream stream = StandIn.Open(server);
                stream.OnMessage = received.Enqueue;

                SubscribeResponse response = stream.Subscribe(new[] { "AAPL:CC", "MSFT", "IBM" }, new[] { MarketdataType.ORDERBOOK });

                // The combined response must list all three symbols in the order they were
                // requested, each with ORDERBOOK type, whatever split took place.
                Assert.Equal(new[] { "AAPL:CC", "MSFT", "IBM" }, response.Subscribed.Select(e => e.Symbol));
                Assert.All(response.Subscribed, e => Assert.Equal(MarketdataType.ORDERBOOK, e.Marketdatatype));
                // Book data is expected for only two distinct symbols, even though three were
                // subscribed.
                Assert.True(StandIn.Until(() => received.OfType<BookOrder>().Select(b => b.Symbol).Distinct().Count() == 2));
                BookOrder order = received.OfType<BookOrder>().First(b => b.Symbol == "AAPL:CC");
                Assert.Equal(189.48, order.Price);
                Assert.Equal(500, order.Size);
                Assert.Equal(OrderSide.BUYSIDE, order.OrderSide);
                Assert.Equal("1001", order.OrderId);
                Assert.Equal("NSDQ", order.MarketMakerId);
                // The L2 stats count all three subscribed symbols, including the one that sent no
                // book data.
                Assert.Equal(3, stream.GetSessionStats().NumberOfSubscribedSymbolsL2);
                stream.Close();
            }
        }

        [Fact]
        public void CombinedResponsesKeepTheCodeOfAFailedRequest()
        {
            foreach (string name in new[] { "SubscribeMessageTracker", "UnsubscribeMessageTracker" })
            {
                // The nested types are private, so a rename of either type, CombineResponse or
                // getCombinedResponse makes GetNestedType or GetMethod return null and the test
                // fail with a null reference.
                Type tracker = typeof(MarketdataStream).GetNestedType(name, BindingFlags.NonPublic);
                object combined = Activator.CreateInstance(tracker);
                MethodInfo combine = tracker.GetMethod("CombineResponse");
                foreach (int code in new[] { 200, 503, 200 })
                {
                    // The response is created from CombineResponse's own parameter type, so each
                    // tracker gets the ResponseMessage subtype it takes.
                    ResponseMessage response = (ResponseMessage)Activator.CreateInstance(combine.GetParameters()[0].ParameterType);
                    response.Code = code;
                    response.Reason = code == 200 ? "OK" : "Unavailable";
                    combine.Invoke(combined, new object[] { response });
                }
                ResponseMessage result = (ResponseMessage)tracker.GetMethod("getCombinedResponse").Invoke(combined, null);
                // With the codes 200, 503, 200 fed in, the later 200 must not overwrite the
                // failure, so 503 and its reason survive. Comparing both values as one array
                // reports them together.
                Assert.Equal(new object[] { 503, "Unavailable" }, new object[] { result.Code, result.Reason });
            }
        }

        [Fact]
        public void ConcurrentSubscribesAndUnsubscribesEachGetTheirOwnResponse()
        {
            // A limit of one entitlement per subscription, with two tasks sharing one stream,
            // checks that each call gets back only the results for its own symbols.
            using (StandInServer server = StandIn.Start(o => o.MaxEntitlementsPerSubscription = 1))
            {
                MarketdataStream stream = StandIn.Open(server);
                MarketdataType[] quotes = { MarketdataType.Quote_L1 };
                string[][] symbols = { new[] { "AAPL", "MSFT", "NOPE" }, new[] { "BAD1", "BAD2", "IBM" } };
                // Task.WaitAll rethrows a failed assertion from either task inside an
                // AggregateException, so a failure on a worker thread still fails the test.
                Task.WaitAll(symbols.Select(own => Task.Run(() =>
                {
                    for (int i = 0; i < 5; i++)
                    {
                        SubscribeResponse subscribed = stream.Subscribe(own, quotes);
                        // Subscribed symbols plus invalid symbols must equal the request exactly,
                        // so no symbol is lost and none leaks in from the other task. With one
                        // market data type, each valid symbol appears once.
                        Assert.Equal(own, subscribed.Subscribed.Select(e => e.Symbol).Concat(subscribed.InvalidSymbols).OrderBy(x => x, StringComparer.Ordinal));
                        UnsubscribeResponse unsubscribed = stream.Unsubscribe(own, quotes);
                        // Subset allows fewer unsubscribed symbols than requested, since invalid
                        // symbols were never subscribed, but rejects any symbol from the other
                        // task.
                        Assert.Subset(new HashSet<string>(own), new HashSet<string>(unsubscribed.Unsubscribed.Select(e => e.Symbol)));
                    }
                })).ToArray());
                stream.Close();
            }
        }

        [Fact]
        public void OAuthTokenIsReplacedOnlyWithTheRightPreviousToken()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = StandIn.Open(server, null, new OAuthTokenCredentials("token-1"));
                MarketdataStream.AuthTokenOptions options = new MarketdataStream.AuthTokenOptions();

                // Each update names the token it replaces: token-1 becomes token-2. Naming token-1
                // again then gets 401 because token-2 is now current, and naming token-2 succeeds.
                Assert.Equal(200, stream.UpdateOAuthToken("token-2", "token-1", options).Code);
                Assert.Equal(401, stream.UpdateOAuthTokenAsync("token-3", "token-1", options).Result.Code);
                Assert.Equal(200, stream.UpdateOAuthTokenAsync("token-3", "token-2", options).Result.Code);
                stream.Close();
            }
        }

        [Fact]
        public void StreamOpensWithEveryKindOfCredentials()
        {
            using (StandInServer server = StandIn.Start())
            {
                // Each credential kind opens its own stream on the same server, and that stream is
                // closed before the next one opens.
                foreach (AuthCredentials credentials in new AuthCredentials[] {
                    new WebmasterCredentials("1234"), new TokenCredentials("token-1", "1234"), new OAuthTokenCredentials("token-1") })
                {
                    MarketdataStream stream = StandIn.Open(server, null, credentials);
                    Assert.Equal(STATE.OPEN, stream.State);
                    stream.Close();
                }
            }
        }

        [Fact]
        public void EnduserSignsInThroughTheAuthServiceAndIsRefusedWithAWrongPassword()
        {
            // Auth port 443 together with the localhost auth host sends the enduser sign-in to the
            // local server.
            using (StandInServer server = StandIn.Start(o => o.AuthPort = 443))
            {
                StreamConfig config = new StreamConfig().Auth(new AuthConfig().Host("localhost"));
                MarketdataStream stream = StandIn.Open(server, config, new EnduserCredentials("1234", "user", "password"));
                Assert.Equal(STATE.OPEN, stream.State);
                stream.Close();

                // A wrong password makes Open throw AuthException, so no stream is returned and
                // there is nothing to close.
                Assert.Throws<AuthException>(() => StandIn.Open(server, config, new EnduserCredentials("1234", "user", "wrong")));
            }
        }
    }
}
