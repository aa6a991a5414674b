/*
 * Metrics object returned when metric collection is disabled. Every rate, count and average reads
 * as 0 and both times as TimeSpan.Zero, so callers never need a null check.
 */
using System;

namespace SelmeRen.Streamer.Client.MessageProcessing.Stats
{
    /// <summary>
    /// A stream metric object indicating that the stream metrics is not available.
    /// </summary>
    internal class NullStreamMetrics : IStreamMetrics
    {
        public NullStreamMetrics()
        {
        }

        public double MessageRate
        {
            get { return 0; } 
        }

        public double ProcessingRate
        {
            get { return 0; } 
        }

        public double Utilization
        {
            get { return 0; } 
        }

        public double AvgNumberInSystem
        {
            get { return 0; } 
        }

        public double AvgNumberInQueue
        {
            get { return 0; } 
        }

        public TimeSpan AvgTimeInSystem
        {
            get { return TimeSpan.Zero; } 
        }

        public TimeSpan AvgTimeInQueue
        {
            get { return TimeSpan.Zero; } 
        }

        /// <summary>
        /// Always reports an empty queue, while StreamMetricsImpl holds the size sampled when its
        /// metrics were computed.
        /// </summary>
        public int CurrentQueueSize
        {
            get { return 0; } 
        }
    }
}
