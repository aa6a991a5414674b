/*
 * Base reply carrying a Code, a Reason text and an int RequestId, which the response subclasses
 * inherit.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class ResponseMessage : StreamMessage
    {
        public ResponseMessage()
        {
        }

        public int Code { get; set; }

        public string Reason { get; set; }

        public int RequestId { get; set; }
    }
}
