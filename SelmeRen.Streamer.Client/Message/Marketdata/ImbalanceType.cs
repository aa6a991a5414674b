/*
 * Imbalance categories numbered 0 through 8, with NONE as value 0 and therefore the default.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public enum ImbalanceType
    {
        NONE,
        MARKET,
        MOC,
        REGULATORY_IMBALANCE,
        OPENING_IMBALANCE,
        CLOSING_IMBALANCE,
        IPO_IMBALANCE,
        HALT_IMBALANCE,
        EQUILIBRIUM
    }
}
