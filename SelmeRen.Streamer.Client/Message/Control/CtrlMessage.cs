/*
 * Base for control messages; it adds no members to StreamMessage and only groups its subtypes.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class CtrlMessage : StreamMessage
    {
        public CtrlMessage()
        {
        }
    }
}
