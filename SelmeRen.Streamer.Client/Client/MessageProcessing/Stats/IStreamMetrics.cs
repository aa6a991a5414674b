/*
 * Declares the public read-only metrics of stream message processing, including rates, utilization
 * and queue averages with times as TimeSpan, plus a separate internal contract for querying the
 * message queue size.
 */
using System;

namespace SelmeRen.Streamer.Client.MessageProcessing.Stats
{
    /// <summary>
    /// Metrics of the stream's message processing.
    /// </summary>
    public interface IStreamMetrics
    {
        double MessageRate { get; }
        double ProcessingRate { get; }
        double Utilization { get; }
        double AvgNumberInSystem { get; }
        double AvgNumberInQueue { get; }
        TimeSpan AvgTimeInSystem { get; }
        TimeSpan AvgTimeInQueue { get; }
        int CurrentQueueSize { get; }
    }

    internal interface IMessageProcessingMetrics
    {
        int GetMessageQueueSize();
    }
}
