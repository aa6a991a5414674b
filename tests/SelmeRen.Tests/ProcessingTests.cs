/*
 * Runs MarketdataStream end to end against the server from StandIn.Start. It covers delivery with
 * synchronous and queued processing, restarting the queued processor, metrics and their reset,
 * control messages, error reporting, response timeouts and log file settings. xUnit makes a fresh
 * instance per test, so the three queues start empty. Open wires them to OnMessage, OnCtrlMessage
 * and OnError before connecting with a fixed session id. Assertions wait through StandIn.Until,
 * because callbacks can arrive on other threads.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using SelmeRen.Streamer.Client;
using SelmeRen.Streamer.Client.MessageProcessing;
using SelmeRen.Streamer.Client.MessageProcessing.Stats;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using StreamerServer;
using Xunit;

namespace SelmeRen.Tests
{
    public class ProcessingTests
    {
        /// <summary>
        /// The level 1 quote and price data pair that the tests subscribe to.
        /// </summary>
        private static readonly MarketdataType[] L1 = { MarketdataType.Quote_L1, MarketdataType.PriceData };

        /// <summary>
        /// Concurrent queues, because callbacks can run on the stream's threads while the test
        /// thread reads them.
        /// </summary>
        private readonly ConcurrentQueue<MarketdataMessage> received = new ConcurrentQueue<MarketdataMessage>();
        private readonly ConcurrentQueue<CtrlMessage> controls = new ConcurrentQueue<CtrlMessage>();
        private readonly ConcurrentQueue<Exception> errors = new ConcurrentQueue<Exception>();

        /// <summary>
        /// Callbacks are set before Open so that nothing arriving during or just after the
        /// handshake is lost; a null config means defaults.
        /// </summary>
        private MarketdataStream Open(StandInServer server, StreamConfig config = null)
        {
            MarketdataStream stream = StreamerAPI.Create(config ?? new StreamConfig());
            stream.OnMessage = received.Enqueue;
            stream.OnCtrlMessage = controls.Enqueue;
            stream.OnError = errors.Enqueue;
            stream.Open(StandIn.Url(server), new SelmeRen.Streamer.Client.Auth.SidCredentials("sid-1"));
            return stream;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void SubscribedDataArrivesWithSynchronousAndQueuedProcessing(bool synchronous)
        {
            using (StandInServer server = StandIn.Start())
            {
                // The config chain chooses whether messages are handled on the receiving thread or
                // passed through a queue.
                MarketdataStream stream = Open(server, new StreamConfig().MarketdataStream(new MarketdataStreamConfig().IsSynchronousMessageProcessing(synchronous)));
                stream.Subscribe(new[] { "AAPL" }, L1);

                Assert.True(StandIn.Until(() => received.OfType<Quote>().Any() && received.OfType<PriceData>().Any()));
                Assert.Equal(189.5, received.OfType<Quote>().First().BidPrice);
                if (synchronous)
                {
                    // -1 is the size reported when there is no queue, which is the synchronous
                    // case; the queued case reports a real size, checked to lie between 0 and 100.
                    Assert.Equal(-1, stream.GetMessageQueueSize());
                }
                else
                {
                    Assert.InRange(stream.GetMessageQueueSize(), 0, 100);
                }
                stream.Close();
            }
        }

        [Fact]
        public void QueuedProcessingStoppedAndStartedAgainHasOneWorker()
        {
            // Keys are the managed thread ids of each thread that ran the handler, so a worker
            // left over from the first Start would add a second key.
            ConcurrentDictionary<int, bool> workers = new ConcurrentDictionary<int, bool>();
            int processed = 0;
            // The 50 ms sleep keeps messages waiting long enough that a second worker, if one
            // existed, would also pick some up.
            AsynchronousMessageProcessor processor = new AsynchronousMessageProcessor(message =>
            {
                workers[Thread.CurrentThread.ManagedThreadId] = true;
                Thread.Sleep(50);
                Interlocked.Increment(ref processed);
            }, 100, false);
            // Start, Stop and Start in direct succession is the case under test: the restart must
            // not leave the first worker running beside the new one.
            processor.Start();
            processor.Stop();
            processor.Start();
            for (int i = 0; i < 20; i++)
            {
                processor.HandleMessage(new Heartbeat());
            }

            // Twenty messages at 50 ms each take about a second on one worker, well inside the 10
            // s default wait.
            Assert.True(StandIn.Until(() => processed == 20));
            processor.Stop();
            // Exactly one thread id means a single worker handled all 20 messages.
            Assert.Single(workers);
        }

        [Fact]
        public void MetricsShowRatesAfterDataAndResetClearsThem()
        {
            // A 100 ms data interval instead of StandIn's default 300 ms makes data arrive sooner,
            // so the rates become nonzero quickly.
            using (StandInServer server = StandIn.Start(o => o.DataIntervalMs = 100))
            {
                MarketdataStream stream = Open(server, new StreamConfig().MarketdataStream(new MarketdataStreamConfig().EnableMetrics(true)));
                // Nothing has been subscribed yet, so the message rate starts at 0.
                Assert.Equal(0, stream.GetMetrics().MessageRate);
                stream.Subscribe(new[] { "AAPL", "MSFT" }, L1);
                Assert.True(StandIn.Until(() => received.Count > 10));

                IStreamMetrics metrics = stream.GetMetrics();
                Assert.True(metrics.MessageRate > 0);
                Assert.True(metrics.ProcessingRate > 0);
                Assert.True(metrics.Utilization > 0);

                stream.ResetMetrics();
                metrics = stream.GetMetrics();
                // Right after the reset the rate covers almost no time, so a small remainder under
                // 3 is allowed, while utilization must be exactly 0.
                Assert.True(metrics.MessageRate < 3);
                Assert.Equal(0, metrics.Utilization);
                stream.Close();
            }
        }

        [Fact]
        public void HeartbeatsAndOneInitialDataSentPerSubscribeReachOnCtrlMessage()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = Open(server);
                stream.Subscribe(new[] { "AAPL" }, L1);
                stream.Subscribe(new[] { "MSFT" }, L1);

                // The heartbeat wait gives control traffic time to flow; the extra 500 ms lets any
                // duplicate InitialDataSent arrive before counting.
                Assert.True(StandIn.Until(() => controls.OfType<Heartbeat>().Any()));
                Thread.Sleep(500);
                // Two Subscribe calls give two InitialDataSent messages: one per call, not one per
                // symbol or per data type.
                Assert.Equal(2, controls.OfType<InitialDataSent>().Count());
                stream.Close();
            }
        }

        [Fact]
        public void ServerCloseWithAnErrorCodeAndThrowingCallbacksReachOnError()
        {
            using (StandInServer server = StandIn.Start())
            {
                MarketdataStream stream = Open(server);
                // OnMessage is replaced after Open so that every data callback throws; the stream
                // must report this as HandlerInvocationException on OnError and keep running.
                stream.OnMessage = m => { throw new InvalidOperationException("callback failed"); };
                stream.Subscribe(new[] { "AAPL" }, L1);
                Assert.True(StandIn.Until(() => errors.OfType<HandlerInvocationException>().Any()));

                // The server closes with code 503 and a reason text; the StreamException message
                // must contain the code, and the stream must end CLOSED.
                server.CloseConnections(503, "maintenance");

                Assert.True(StandIn.Until(() => errors.OfType<StreamException>().Any(e => e.Message.Contains("503"))));
                Assert.True(StandIn.Until(() => stream.State == STATE.CLOSED));
            }
        }

        [Fact]
        public void RequestFailsWhenTheAnswerTakesLongerThanTheConfiguredResponseTimeout()
        {
            // The server delays each answer by 4000 ms while the client waits at most 500 ms, so
            // the blocking GetSessionStats call throws TimeoutException.
            using (StandInServer server = StandIn.Start(o => o.ResponseDelayMs = 4000))
            {
                MarketdataStream stream = Open(server, new StreamConfig().ResponseTimeoutMs(500));
                Assert.Throws<TimeoutException>(() => stream.GetSessionStats());
                stream.Close();
            }
        }

        [Fact]
        public void LogConfigWritesTheFileUntilReset()
        {
            // GetTempFileName creates an empty file, so its length stays 0 until the logger
            // writes.
            string file = Path.GetTempFileName();
            using (StandInServer server = StandIn.Start())
            {
                StreamerAPI.UpdateLogConfig(LogLevel.DEBUG, file);
                MarketdataStream stream = Open(server);
                stream.Subscribe(new[] { "AAPL" }, L1);
                // The reset comes after the connect, so the file already holds the connect log
                // line; its length at this point is the baseline.
                StreamerAPI.ResetLogConfig();
                long written = new FileInfo(file).Length;
                Assert.Contains("Received connect response", File.ReadAllText(file));

                stream.GetSessionStats();
                stream.Close();
                // Calls made after ResetLogConfig must add nothing, so the length is unchanged.
                Assert.Equal(written, new FileInfo(file).Length);
            }
        }
    }
}
