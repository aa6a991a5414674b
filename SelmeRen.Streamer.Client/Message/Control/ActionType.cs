/*
 * Tells whether a control request subscribes to or unsubscribes from data.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public enum ActionType
    {
        SUBSCRIBE,
        UNSUBSCRIBE
    }
}
