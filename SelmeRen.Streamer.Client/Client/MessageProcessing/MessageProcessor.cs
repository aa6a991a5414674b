/*
 * Base contract for message processors. Subclasses set the ProcessMessage callback and implement
 * Start, Stop and HandleMessage. By default they report NullStreamMetrics and do nothing on reset.
 */
using SelmeRen.Streamer.Client.MessageProcessing.Stats;

namespace SelmeRen.Streamer.Client.MessageProcessing
{
    internal abstract class MessageProcessor
    {
        public delegate void ProcessStreamMessage(Message.StreamMessage message);

        /// <summary>
        /// Volatile, so a callback set on one thread is visible to a worker thread reading it.
        /// </summary>
        private volatile ProcessStreamMessage _processMessage;
        protected ProcessStreamMessage ProcessMessage
        {
            get { return _processMessage; }
            set { _processMessage = value; }
        }

        public abstract void Start();
        public abstract void Stop();
        public abstract void HandleMessage(Message.StreamMessage message);

        public virtual IStreamMetrics GetMetrics()
        {
            return new NullStreamMetrics();
        }

        public virtual void ResetMetrics()
        {
        }
    }
}
