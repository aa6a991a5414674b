/*
 * Separates message arrival from handling. HandleMessage puts each message into a bounded blocking
 * queue, and a single worker thread started by Start takes messages off and passes them to the
 * ProcessMessage callback. Start must run before HandleMessage or GetMessageQueueSize, because the
 * queue is created there. Stop waits until the queue is empty, clears the running flag that the
 * worker loop checks, and joins the worker. With metrics enabled, arrivals and per-message
 * processing times go to a StreamMetricsCollector, which reads the live queue size through a
 * callback.
 */
using System.Threading;
using System.Collections.Concurrent;
using System;
using System.Diagnostics;
using SelmeRen.Streamer.Client.MessageProcessing.Stats;

namespace SelmeRen.Streamer.Client.MessageProcessing
{
    internal class AsynchronousMessageProcessor : MessageProcessor, IMessageProcessingMetrics
    {
        /// <summary>
        /// Upper bound on each wait for a message. An idle worker therefore notices isStreamRunning
        /// turning false within about half a second.
        /// </summary>
        private const int TIME_TO_WAIT_TILL_GIVE_UP_MS = 500;
        private BlockingCollection<Message.StreamMessage> streamMessages;
        private Thread messageProcessor;
        private bool isStreamRunning;
        private int queueCapacity;
        private StreamMetricsCollector metricsCollector;

        public AsynchronousMessageProcessor(MessageProcessor.ProcessStreamMessage processStreamMessage, int queueCapacity, bool enableMetrics)
        {
            ProcessMessage = processStreamMessage;
            this.queueCapacity = queueCapacity;
            
            if (enableMetrics)
            {
                metricsCollector = new StreamMetricsCollector(true, () => GetCurrentQueueSizeInternal());
            }
        }

        /// <summary>
        /// Returns 0 before the first Start, when no queue exists yet, so metrics can be read at
        /// any time.
        /// </summary>
        private int GetCurrentQueueSizeInternal()
        {
            return streamMessages != null ? streamMessages.Count : 0;
        }

        public override void Start()
        {
            if (messageProcessor != null && messageProcessor.IsAlive)
            {
                throw new InvalidOperationException("Message processor has been already started");
            }
            // A new queue is created on each Start, sized by queueCapacity. Once that many
            // messages are waiting, Add in HandleMessage blocks.
            streamMessages = new BlockingCollection<Message.StreamMessage>(queueCapacity);
            isStreamRunning = true;
            messageProcessor = new Thread(ProcessMessages);
            messageProcessor.Start();
        }

        public override void Stop()
        {
            while (messageProcessor != null && messageProcessor.IsAlive && streamMessages.Count > 0)
            {
                // waiting for the messages in the queue to be processed
            }
            isStreamRunning = false;
            // A worker that calls Stop from inside ProcessMessage would wait on itself forever, so
            // the join is skipped on that thread.
            if (messageProcessor != null && messageProcessor != Thread.CurrentThread)
            {
                messageProcessor.Join(); // so a Start after this has the only worker
            }
            messageProcessor = null;
        }

        public override void HandleMessage(Message.StreamMessage message)
        {
            if (metricsCollector != null)
            {
                metricsCollector.RecordMessageArrival();
            }
            streamMessages.Add(message);
        }

        private void ProcessMessages()
        {
            while (isStreamRunning)
            {
                Message.StreamMessage curMessage = null;
                // TryTake returns false on an empty queue once the timeout passes. The loop then
                // rechecks the running flag instead of blocking with no limit.
                if (streamMessages.TryTake(out curMessage, TIME_TO_WAIT_TILL_GIVE_UP_MS))
                {
                    long processingStartTime = GetHighResolutionTimestamp();
                    try
                    {
                        ProcessMessage(curMessage);
                    }
                    finally
                    {
                        // The timing sits in finally, so a message whose callback throws is still
                        // recorded. The exception then leaves the loop and ends the worker.
                        long processingEndTime = GetHighResolutionTimestamp();
                        if (metricsCollector != null)
                        {
                            metricsCollector.RecordProcessingTime(processingEndTime - processingStartTime);
                        }
                    }
                }
            }
        }

        private static long GetHighResolutionTimestamp()
        {
            long stopwatchTicks = Stopwatch.GetTimestamp();
            // Converts Stopwatch ticks to nanoseconds, the unit RecordProcessingTime expects. With
            // a Frequency of 10,000,000 the factor is 100, so 5 ticks become 500 ns.
            return (long)(stopwatchTicks * (1_000_000_000.0 / Stopwatch.Frequency));
        }

        public int GetMessageQueueSize()
        {
            return streamMessages.Count;
        }

        public override IStreamMetrics GetMetrics()
        {
            if (metricsCollector != null)
            {
                return metricsCollector.GetCurrentMetrics();
            }
            return new NullStreamMetrics();
        }

        public override void ResetMetrics()
        {
            if (metricsCollector != null)
            {
                metricsCollector.Reset();
            }
        }
    }
}
