/*
 * Holds one position record for a market maker on a symbol: buy and sell totals for transactions,
 * value and volume, each with a separate block-trade breakdown. Fields are nullable and set only
 * inside the assembly, and ToString goes through FMT.Fmt.
 */
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class NethousePosition : MarketdataMessage
    {
        public NethousePosition() : base()
        {
        }

        public long? Timestamp { get; internal set; }
        /// <summary>
        /// Each side follows the same pattern: transaction counts are int, values are double, and
        /// volumes are long, so a consumer summing across records must widen the counts separately.
        /// </summary>
        public int? BuyBlockTransactions { get; internal set; }
        public double? BuyBlockValue { get; internal set; }
        public long? BuyBlockVolume { get; internal set; }
        public int? BuyTransactions { get; internal set; }
        public double? BuyValue { get; internal set; }
        public long? BuyVolume { get; internal set; }
        public string MarketMakerId { get; internal set; }
        public int? SellBlockTransactions { get; internal set; }
        public double? SellBlockValue { get; internal set; }
        public long? SellBlockVolume { get; internal set; }
        public int? SellTransactions { get; internal set; }
        public double? SellValue { get; internal set; }
        public long? SellVolume { get; internal set; }
        public override string ToString()
        {
            return FMT.Fmt(this);
        }

    }
}
