/*
 * Abstract base giving every request an int RequestId; its protected constructor lets only
 * subclasses be created.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public abstract class RequestMessage : StreamMessage
    {
        protected RequestMessage()
        {
        }

        public int RequestId { get; set; }
    }
}
