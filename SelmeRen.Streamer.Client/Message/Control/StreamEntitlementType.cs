/*
 * Entitlement categories for a stream, identified only by their short codes.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public enum StreamEntitlementType
    {
        RT,
        RTO,
        RTN,
        RTB,
        DL,
        DLO,
        DLN,
        RTQ,
        NA
    }
}
