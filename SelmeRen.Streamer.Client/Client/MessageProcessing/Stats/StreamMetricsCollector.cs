using System;
using System.Threading;

namespace SelmeRen.Streamer.Client.MessageProcessing.Stats
{
    /// <summary>
    /// Collects stream metrics based on queueing theory.
    /// This class is thread-safe.
    /// 
    /// Queueing Model:
    /// - Single server queue (M/M/1 or M/G/1 model)
    /// - One communication channel provides messages
    /// - Messages are processed sequentially
    /// - Measurement window: 1 second
    /// 
    /// Formulas:
    /// - Utilization (ρ) = λ / μ (where λ = arrival rate, μ = service rate)
    /// - Avg Number in System (L) = ρ / (1 - ρ) (for ρ < 1)
    /// - Avg Number in Queue (Lq) = ρ² / (1 - ρ) (for ρ < 1)
    /// - Avg Time in System (W) = 1 / (μ - λ) (for ρ < 1)
    /// - Avg Time in Queue (Wq) = ρ / (μ - λ) (for ρ < 1)
    /// </summary>
    internal class StreamMetricsCollector
    {
        /// <summary>
        /// Each ring keeps the latest 20000 records, so the one-second arrival count, and with it
        /// MessageRate, cannot exceed 20000.
        /// </summary>
        private const int RING_BUFFER_SIZE = 20000;
        
        /// <summary>
        /// Arrival times are Environment.TickCount64 milliseconds; processing times are
        /// nanoseconds.
        /// </summary>
        private readonly long[] messageArrivalTimes;
        private readonly long[] processingTimesNanos;
        
        /// <summary>
        /// The counters only increase; the slot is the counter modulo the ring size, so the first
        /// record lands in slot 1.
        /// </summary>
        private long arrivalIndex;
        private long processingIndex;
        
        private readonly Func<int> getCurrentQueueSize;
        private readonly bool enabled;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamMetricsCollector"/> class.
        /// </summary>
        /// <param name="enabled">Whether metrics collection is enabled</param>
        /// <param name="getCurrentQueueSize">Function to get current queue size, or null if queueing is not used</param>
        public StreamMetricsCollector(bool enabled, Func<int> getCurrentQueueSize)
        {
            this.enabled = enabled;
            // A null supplier means no queue, so CurrentQueueSize is 0.
            this.getCurrentQueueSize = getCurrentQueueSize ?? GetDefaultQueueSize;
            messageArrivalTimes = new long[RING_BUFFER_SIZE];
            processingTimesNanos = new long[RING_BUFFER_SIZE];
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamMetricsCollector"/> class
        /// for synchronous processing (no queue).
        /// </summary>
        /// <param name="enabled">Whether metrics collection is enabled</param>
        public StreamMetricsCollector(bool enabled)
            : this(enabled, null)
        {
        }

        /// <summary>
        /// Gets the default queue size when queueing is not available.
        /// </summary>
        /// <returns>0</returns>
        private static int GetDefaultQueueSize()
        {
            return 0;
        }

        /// <summary>
        /// Records a message arrival timestamp.
        /// Should be called when a message arrives from the channel.
        /// </summary>
        public void RecordMessageArrival()
        {
            if (!enabled) return;
            
            // Interlocked.Increment gives concurrent callers distinct slots without a lock.
            int index = (int)(Interlocked.Increment(ref arrivalIndex) % RING_BUFFER_SIZE);
            messageArrivalTimes[index] = Environment.TickCount64;
        }

        /// <summary>
        /// Records a message processing time.
        /// Should be called after processing a message.
        /// </summary>
        /// <param name="processingTimeNanos">Processing time in nanoseconds</param>
        public void RecordProcessingTime(long processingTimeNanos)
        {
            if (!enabled) return;
            
            int index = (int)(Interlocked.Increment(ref processingIndex) % RING_BUFFER_SIZE);
            this.processingTimesNanos[index] = processingTimeNanos;
        }

        /// <summary>
        /// Gets the current calculated metrics.
        /// Uses the most recent 1-second window of data.
        /// </summary>
        /// <returns>The current stream metrics</returns>
        public IStreamMetrics GetCurrentMetrics()
        {
            if (!enabled)
            {
                return new NullStreamMetrics();
            }

            // Calculate arrival rate (λ) - messages per second over the last second
            long now = Environment.TickCount64;
            // Only arrivals strictly newer than one second count; cleared slots hold 0 and fall
            // outside once the system has run over a second.
            long windowStart = now - 1000;
            long count = 0;
            
            for (int i = 0; i < RING_BUFFER_SIZE; i++)
            {
                if (messageArrivalTimes[i] > windowStart)
                {
                    count++;
                }
            }
            
            // A one-second window makes the count the per-second rate: 350 arrivals gives λ = 350.
            double arrivalRate = count;

            // Calculate service rate (μ) - messages processed per second
            // μ = 1 / average_processing_time
            long totalProcessingTime = 0;
            int processingCount = 0;
            
            for (int i = 0; i < RING_BUFFER_SIZE; i++)
            {
                // A 0 marks an empty slot. Unlike arrivals, every retained sample counts here, not
                // just the last second.
                if (processingTimesNanos[i] > 0)
                {
                    totalProcessingTime += processingTimesNanos[i];
                    processingCount++;
                }
            }

            double serviceRate = 0;

            if (processingCount > 0)
            {
                // An average of 2,000,000 ns is 2 ms, giving μ = 1000 / 2 = 500 messages per
                // second.
                double avgProcessingTimeNanos = totalProcessingTime / processingCount;
                double avgProcessingTimeMillis = avgProcessingTimeNanos / 1_000_000.0;
                // service rate = messages per second = 1000 messages per second / ms per message
                serviceRate = avgProcessingTimeMillis > 0 ? (1000.0 / avgProcessingTimeMillis) : 0;
            }

            // Calculate utilization (ρ) = λ / μ
            double utilization = serviceRate > 0 ? arrivalRate / serviceRate : 0;

            // M/M/1 Queueing Model formulas (valid for ρ < 1)
            double avgNumberInSystem = 0;
            double avgNumberInQueue = 0;
            TimeSpan avgTimeInSystem = TimeSpan.Zero;
            TimeSpan avgTimeInQueue = TimeSpan.Zero;

            // At ρ ≥ 1 the formulas diverge, and at ρ = 0 there is nothing to model; both leave
            // the outputs at zero.
            if (utilization > 0 && utilization < 1)
            {
                // L = ρ / (1 - ρ)
                avgNumberInSystem = utilization / (1 - utilization);
                
                // Lq = ρ² / (1 - ρ)
                avgNumberInQueue = (utilization * utilization) / (1 - utilization);
                
                // W = 1 / (μ - λ)
                double timeInSystemSeconds = serviceRate > arrivalRate ? 1.0 / (serviceRate - arrivalRate) : 0;
                avgTimeInSystem = TimeSpan.FromMilliseconds(timeInSystemSeconds * 1000);
                
                // Wq = ρ / (μ - λ)
                double timeInQueueSeconds = serviceRate > arrivalRate ? (arrivalRate * 1000) / (serviceRate * (serviceRate - arrivalRate)) : 0;
                avgTimeInQueue = TimeSpan.FromMilliseconds(timeInQueueSeconds);
            }

            return new StreamMetricsImpl(
                messageRate: arrivalRate,
                processingRate: serviceRate,
                utilization: utilization,
                avgNumberInSystem: avgNumberInSystem,
                avgNumberInQueue: avgNumberInQueue,
                avgTimeInSystem: avgTimeInSystem,
                avgTimeInQueue: avgTimeInQueue,
                currentQueueSize: getCurrentQueueSize()
            );
        }

        /// <summary>
        /// Resets all collected metrics.
        /// </summary>
        public void Reset()
        {
            if (!enabled) return;

            // Clearing restores 0, the empty-slot marker both loops skip; after the indices are
            // reset the next record lands in slot 1 again.
            Array.Clear(messageArrivalTimes, 0, RING_BUFFER_SIZE);
            Array.Clear(processingTimesNanos, 0, RING_BUFFER_SIZE);
            Interlocked.Exchange(ref arrivalIndex, 0);
            Interlocked.Exchange(ref processingIndex, 0);
        }
    }
}
