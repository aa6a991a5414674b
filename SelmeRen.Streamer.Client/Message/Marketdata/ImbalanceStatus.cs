/*
 * Imbalance message with nullable fields settable only inside the assembly. It holds the imbalance
 * type, timestamp, reference price, size, side, paired volume, near and far indicative prices and
 * price variation. Size is a long while PairedVolume is an int.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public class ImbalanceStatus : MarketdataMessage
    {
        public ImbalanceStatus()
        {
        }

        public ImbalanceType? ImbalanceType { get; internal set; }
        public long? Timestamp { get; internal set; }
        public double? ReferencePrice { get; internal set; }
        public long? Size { get; internal set; }
        public OrderSide? Side { get; internal set; }
        public int? PairedVolume { get; internal set; }
        public double? NearIndicativePrice { get; internal set; }
        public double? FarIndicativePrice { get; internal set; }
        public double? PriceVariation { get; internal set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
