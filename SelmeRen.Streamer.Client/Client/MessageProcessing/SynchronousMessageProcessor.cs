/*
 * Processes each message on the calling thread. HandleMessage records the arrival, times the
 * ProcessMessage callback in nanoseconds, and passes the elapsed time to a StreamMetricsCollector
 * when metrics are enabled. Start and Stop have nothing to manage, because there is no queue or
 * thread.
 */
using SelmeRen.Streamer.Client.MessageProcessing.Stats;

namespace SelmeRen.Streamer.Client.MessageProcessing
{
    internal class SynchronousMessageProcessor : MessageProcessor
    {
        private StreamMetricsCollector metricsCollector;

        public SynchronousMessageProcessor(MessageProcessor.ProcessStreamMessage processStreamMessage, bool enableMetrics)
        {
            ProcessMessage = processStreamMessage;
            if (enableMetrics)
            {
                // Created without a queue-size callback, so the collector always reports a current
                // queue size of 0.
                metricsCollector = new StreamMetricsCollector(true);
            }
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        public override void HandleMessage(Message.StreamMessage message)
        {
            if (metricsCollector != null)
            {
                metricsCollector.RecordMessageArrival();
            }

            long processingStartTime = GetHighResolutionTimestamp();
            try
            {
                ProcessMessage(message);
            }
            finally
            {
                // Runs even when the callback throws. A failing message still counts toward
                // processing time before the exception reaches the caller.
                long processingEndTime = GetHighResolutionTimestamp();
                if (metricsCollector != null)
                {
                    metricsCollector.RecordProcessingTime(processingEndTime - processingStartTime);
                }
            }
        }

        private static long GetHighResolutionTimestamp()
        {
            long stopwatchTicks = System.Diagnostics.Stopwatch.GetTimestamp();
            // For example, with a Frequency of 1,000,000,000 the factor is 1, and the ticks are
            // already nanoseconds.
            return (long)(stopwatchTicks * (1_000_000_000.0 / System.Diagnostics.Stopwatch.Frequency));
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
