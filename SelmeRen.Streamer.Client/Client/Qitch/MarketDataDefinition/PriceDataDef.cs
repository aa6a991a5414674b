/*
 * Byte offsets in a 226-byte type 2 price body plus tests for its one-byte flags at 97. Most
 * values take eight bytes; the exceptions are the one-byte tick and flags, the four-byte symbol
 * and last trade size, the five-byte last-trade exchange code and the three-byte currency ID.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class PriceDataDef
    {
        public const int TYPEID = 2;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int LAST_OFFSET = 12;
        public const int PREVCLOSE_OFFSET = 20;
        public const int OPEN_OFFSET = 28;
        public const int HIGH_OFFSET = 36;
        public const int LOW_OFFSET = 44;
        public const int ACCUMULATEDVOLUME_OFFSET = 52;
        public const int LASTTRADETIME_OFFSET = 60;
        public const int TICK_OFFSET = 68; //m_BorG
        public const int LASTTRADESIZE_OFFSET = 69;
        public const int CLOSE_OFFSET = 73;  //close of price
        public const int TRADECOUNT_OFFSET = 81;
        public const int ACCUMULATEDTRADEVALUE_OFFSET = 89;  //Single only (2x Volume alt)
        public const int FLAGS_OFFSET = 97;
        public const int VWAP_OFFSET = 98;
        public const int TWAP_OFFSET = 106;          //previous days vwap
        public const int PREMARKETTRADETIME_OFFSET = 114;
        public const int PREMARKETLASTPRICE_OFFSET = 122;
        public const int PREMARKETVOLUME_OFFSET = 130;
        public const int PREMARKETCHANGE_OFFSET = 138;
        public const int POSTMARKETTRADETIME_OFFSET = 146;
        public const int POSTMARKETLASTPRICE_OFFSET = 154;
        public const int POSTMARKETVOLUME_OFFSET = 162;
        public const int POSTMARKETCHANGE_OFFSET = 170;
        public const int LASTTRADE_EXCODE_OFFSET = 178;            //Last trade exchange
        public const int DECIMALACCUMULATEDVOLUME_OFFSET = 183;		//Decimal volume
        /// <summary>
        /// Decimal pre- and post-market volumes and last trade size follow in eight-byte steps,
        /// ending at 215.
        /// </summary>
        public const int DECIMALPREMARKETVOLUME_OFFSET = 191;
        public const int DECIMALPOSTMARKETVOLUME_OFFSET = 199;
        public const int DECIMALLASTTRADESIZE_OFFSET = 207;
        public const int CURRENCYID_OFFSET = 215;
        public const int VWAPVOLUME_OFFSET = 218;        //decimal size of vwap volume ... for US, this is number of shares to use for weighting vwap

        public const int LENGTH = 226;

        /// <summary>
        /// Masks for the single flags byte; the tests take sbyte, so a byte read at FLAGS_OFFSET
        /// needs an explicit cast before the call. 0x03 makes both tests true.
        /// </summary>
        public class Flags {
            public const int ANNUALHIGH_MASK = 0x01;
            public const int ANNUALLOW_MASK = 0x02;
            
            /// <summary>
            /// The sbyte widens to int before the AND; a negative byte such as 0x81 still gives 1
            /// here, so bit 7 does not change the result.
            /// </summary>
            public static bool IsAnnualHigh(sbyte bits)
            {
                return (bits & ANNUALHIGH_MASK) > 0;
            }
            public static bool IsAnnualLow(sbyte bits)
            {
                return (bits & ANNUALLOW_MASK) > 0;
            }
        }
    }
}
