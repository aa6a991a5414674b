/*
 * Side of an order; BUYSIDE is 0, so an unset OrderSide reads as BUYSIDE.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public enum OrderSide
    {
        BUYSIDE,
        SELLSIDE
    }
}
