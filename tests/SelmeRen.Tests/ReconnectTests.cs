/*
 * Checks how a MarketdataStream recovers when its connection breaks, with reconnect on or off and
 * in two message formats. OpenAndSubscribe creates the stream with the chosen format and reconnect
 * flag, records data, errors and OnReconnect arguments in per-test queues, subscribes to AAPL
 * level 1 quotes and waits for the first data. DataArrivesAgain then shows that the subscription
 * was restored after a break by waiting for fresh messages. StandIn options set how the server
 * breaks or refuses connections.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using StreamerServer;
using Xunit;

namespace SelmeRen.Tests
{
    public class ReconnectTests
    {
        private readonly ConcurrentQueue<MarketdataMessage> received = new ConcurrentQueue<MarketdataMessage>();
        private readonly ConcurrentQueue<Exception> errors = new ConcurrentQueue<Exception>();
        private readonly ConcurrentQueue<string> reconnects = new ConcurrentQueue<string>();

        private MarketdataStream OpenAndSubscribe(StandInServer server, bool isReconnect, string format = StreamConfig.FORMAT_DEFAULT)
        {
            MarketdataStream stream = StreamerAPI.Create(new StreamConfig().Format(format).IsReconnect(isReconnect));
            stream.OnMessage = received.Enqueue;
            stream.OnError = errors.Enqueue;
            stream.OnReconnect = reconnects.Enqueue;
            stream.Open(StandIn.Url(server), new SidCredentials("sid-1"));
            stream.Subscribe(new[] { "AAPL" }, new[] { MarketdataType.Quote_L1 });
            // Waiting for first data ensures the subscription is live before any test breaks the
            // connection.
            Assert.True(StandIn.Until(() => received.Any()));
            return stream;
        }

        private bool DataArrivesAgain()
        {
            // The count is taken now, so only later messages count, and more than two are
            // required, so one late message is not enough.
            int count = received.Count;
            return StandIn.Until(() => received.Count > count + 2);
        }

        [Theory]
        [InlineData(StreamConfig.FORMAT_DEFAULT)]
        [InlineData("application/qitch")]
        public void BrokenStreamReconnectsAndItsSubscriptionsFlowAgain(string format)
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = OpenAndSubscribe(server, true, format);

                // The server drops the connection; with reconnect on, the client must reopen and
                // resubscribe without help.
                server.BreakConnections();

                Assert.True(StandIn.Until(() => reconnects.Any()));
                Assert.Equal(STATE.OPEN, stream.State);
                Assert.True(DataArrivesAgain());
                // Only AAPL was subscribed, so every message received before and after the
                // reconnect must be for AAPL.
                Assert.All(received, m => Assert.Equal("AAPL", m.Symbol));
                stream.Close();
            }
        }

        [Fact]
        public void RefusedReopenIsTriedAgain()
        {
            // RefusedReopens = 1 makes the server turn down one reopen attempt, so the reconnect
            // succeeds only if the client tries again.
            using (StandInServer server = StandIn.Start(o => o.RefusedReopens = 1))
            {
                MarketdataStream stream = OpenAndSubscribe(server, true);

                server.BreakConnections();

                Assert.True(StandIn.Until(() => reconnects.Any()));
                Assert.Equal(STATE.OPEN, stream.State);
                Assert.True(DataArrivesAgain());
                stream.Close();
            }
        }

        [Theory]
        [InlineData(StreamConfig.FORMAT_DEFAULT)]
        [InlineData("application/qitch")]
        public void PerformReconnectReopensTheStream(string format)
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = OpenAndSubscribe(server, true, format);

                // The argument is what OnReconnect receives; the assertions that follow expect the
                // callback to have run and the stream to be OPEN by the time this call returns.
                stream.performReconnect("test");

                Assert.Equal(new[] { "test" }, reconnects);
                Assert.Equal(STATE.OPEN, stream.State);
                Assert.True(DataArrivesAgain());
                stream.Close();
            }
        }

        [Fact]
        public void WithoutReconnectABrokenStreamStaysClosedWithTheError()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = OpenAndSubscribe(server, false);

                server.BreakConnections();

                // Without reconnect, either CLOSED or BROKEN is accepted as the end state, but an
                // error must reach OnError and OnReconnect must never fire.
                Assert.True(StandIn.Until(() => errors.Any() && (stream.State == STATE.CLOSED || stream.State == STATE.BROKEN)));
                Assert.Empty(reconnects);
            }
        }
    }
}
