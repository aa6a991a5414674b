using System;

namespace SelmeRen.Streamer.Client.MessageProcessing.Stats
{
    /// <summary>
    /// Implementation of IStreamMetrics that stores calculated metrics value.
    /// </summary>
    internal class StreamMetricsImpl : IStreamMetrics
    {
        /// <summary>
        /// All values are fixed at construction. A new snapshot needs a new instance, so a reader
        /// always sees one consistent set.
        /// </summary>
        private readonly double messageRate;
        private readonly double processingRate;
        private readonly double utilization;
        private readonly double avgNumberInSystem;
        private readonly double avgNumberInQueue;
        private readonly TimeSpan avgTimeInSystem;
        private readonly TimeSpan avgTimeInQueue;
        private readonly int currentQueueSize;

        /// <summary>
        /// Initializes a new instance of the <see cref="StreamMetricsImpl"/> class.
        /// </summary>
        /// <param name="messageRate">Messages received per second</param>
        /// <param name="processingRate">1/T (T is the average time to process one message)</param>
        /// <param name="utilization">ρ</param>
        /// <param name="avgNumberInSystem">L</param>
        /// <param name="avgNumberInQueue">Lq</param>
        /// <param name="avgTimeInSystem">W</param>
        /// <param name="avgTimeInQueue">Wq</param>
        /// <param name="currentQueueSize">Number of messages waiting in queue currently</param>
        public StreamMetricsImpl(
            double messageRate,
            double processingRate,
            double utilization,
            double avgNumberInSystem,
            double avgNumberInQueue,
            TimeSpan avgTimeInSystem,
            TimeSpan avgTimeInQueue,
            int currentQueueSize)
        {
            // Values are stored as given. Nothing is checked, and no value is derived from
            // another. For example, passing messageRate 200 and processingRate 250 does not set
            // utilization to 0.8; the caller has to supply that.
            this.messageRate = messageRate;
            this.processingRate = processingRate;
            this.utilization = utilization;
            this.avgNumberInSystem = avgNumberInSystem;
            this.avgNumberInQueue = avgNumberInQueue;
            this.avgTimeInSystem = avgTimeInSystem;
            this.avgTimeInQueue = avgTimeInQueue;
            this.currentQueueSize = currentQueueSize;
        }

        public double MessageRate
        {
            get { return messageRate; }
        }

        public double ProcessingRate
        {
            get { return processingRate; }
        }

        public double Utilization
        {
            get { return utilization; }
        }

        public double AvgNumberInSystem
        {
            get { return avgNumberInSystem; }
        }

        public double AvgNumberInQueue
        {
            get { return avgNumberInQueue; }
        }

        public TimeSpan AvgTimeInSystem
        {
            get { return avgTimeInSystem; }
        }

        public TimeSpan AvgTimeInQueue
        {
            get { return avgTimeInQueue; }
        }

        /// <summary>
        /// A momentary count at snapshot time, unlike the averages above.
        /// </summary>
        public int CurrentQueueSize
        {
            get { return currentQueueSize; }
        }
    }
}
