/*
 * Range position with four values; BUYSIDE is 0, so an unset value reads as BUYSIDE, not UNKNOWN.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public enum RangeIndicator
    {
        BUYSIDE,
        SELLSIDE,
        INRANGE,
        UNKNOWN
    }
}
