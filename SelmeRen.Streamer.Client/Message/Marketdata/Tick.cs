/*
 * Tick direction; UP is 0, so an uninitialized Tick reads as UP rather than NONE.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public enum Tick
    {
        UP, 
        DOWN,
        NONE
    }
}
