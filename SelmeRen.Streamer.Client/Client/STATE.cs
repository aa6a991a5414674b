/*
 * Lifecycle states of a client, the value type carried by OnStateChange.
 */
namespace SelmeRen.Streamer.Client
{
    public enum STATE {
        NEW,
        OPENING,
        OPEN,
        REOPENING,
        CLOSING,
        CLOSED,
        BROKEN
    }
    
   
}
