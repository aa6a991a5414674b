/*
 * Statistics reply with seven int counters: subscribed and available symbols at L1 and at L2,
 * opened and available connections, and subscribed exchanges. These sit alongside the base code,
 * reason and request id.
 */
namespace SelmeRen.Streamer.Message.Control
{
    public class StatsResponse : ResponseMessage
    {
        public StatsResponse()
        {
        }

        public int NumberOfSubscribedSymbolsL1 { get; set; }
        public int NumberOfAvailableSymbolsL1 { get; set; }
        public int NumberOfSubscribedSymbolsL2 { get; set; }
        public int NumberOfAvailableSymbolsL2 { get; set; }
        public int NumberOfOpenedConnections { get; set; }
        public int NumberOfAvailableConnections { get; set; }
        public int NumberOfSubscribedExchanges { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
