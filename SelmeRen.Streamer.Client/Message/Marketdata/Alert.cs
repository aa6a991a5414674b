/*
 * Alert message whose fields are nullable and settable only inside the assembly, so a field that
 * was never set stays null rather than zero.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public class Alert : MarketdataMessage
    {
        public Alert()
        {
        }

        public long? Timestamp { get; internal set; }
        public InstrumentType? InstrumentType { get; internal set; }
        public long? AlertId { get; internal set; }
        public double? TriggerValue { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
