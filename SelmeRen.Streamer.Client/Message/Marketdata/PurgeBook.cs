/*
 * Carries no fields beyond the inherited Symbol and LocateCode; the message type alone conveys its
 * meaning, and ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class PurgeBook : MarketdataMessage
    {
        public PurgeBook() : base()
        {
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
