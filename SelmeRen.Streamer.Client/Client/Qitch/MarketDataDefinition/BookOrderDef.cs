/*
 * Byte offsets in a 98-byte type 4 book-order body, plus bit masks and tests for its flags. Widths
 * follow from the gaps: the order ID, price and last update take eight bytes, size and flags four,
 * side and change type one, the order reference 43 and the exchange code the last five.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class BookOrderDef
    {
        public const int TYPEID = 4;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int MMID_OFFSET = 12;
        public const int ORDERID_OFFSET = 16;
        public const int SIDE_OFFSET = 24;
        public const int PRICE_OFFSET = 25;
        public const int SIZE_OFFSET = 33;
        public const int LASTUPDATE_OFFSET = 37;
        public const int FLAGS_OFFSET = 45;
        public const int CHANGE_TYPE_OFFSET = 49;
        public const int ORDER_REFERENCE_OFFSET = 50;
        public const int EXCODE_OFFSET = 93;

        public const int LENGTH = 98;

        /// <summary>
        /// Masks for the value of the four-byte field at FLAGS_OFFSET. Each test ANDs one mask and
        /// checks for a positive result, which works because no mask uses bit 31, the sign bit.
        /// Several flags can be set at once: 0x1000201 makes IsLotsOf, IsMarketOrder and IsDisplay
        /// true together.
        /// </summary>
        public class Flags
        {
            public const int LOTSOF_MASK = 0x1;                //bit 0
            public const int ALLORNONE_MASK = 0x2;                //bit 1
            public const int MINIMUMFILLVOLUME_MASK = 0x4;            //bit 2
            public const int NONRESIDENT_MASK = 0x8;                //Bit 3
            public const int CASHSETTLEMENT_MASK = 0x10;            //Bit 4
            public const int CASHTODAYSETTLEMENT_MASK = 0x20;            //Bit 5
            public const int DELAYEDDATESETTLEMENT_MASK = 0x40;        //Bit 6 
            public const int DERIVATIVERELATEDSETTLEMENT_MASK = 0x80;    //Bit 7
            /// <summary>
            /// Bits 8 to 12 continue the single-bit masks, 0x100 through 0x1000; nothing here is
            /// defined for bits 13 to 23.
            /// </summary>
            public const int NONNETSETTLEMENT_MASK = 0x100;            //Special settlement code, double gross
            public const int MARKETORDER_MASK = 0x200;            //Market order (market maker bid/ask OTC only)
            public const int FIRMQUOTE_MASK = 0x400;            //Firm Quote (Market maker bid/ask OTC only)
            public const int FUTURESETTLEMENT_MASK = 0x800;            //Future Settlements
            public const int NEXTDAYSETTLEMENT_MASK = 0x1000;        //Next day settlement
            /// <summary>
            /// Bits 24 and 28 to 30 hold the remaining masks; bits 25 to 27 have none.
            /// </summary>
            public const int DISPLAY_MASK = 0x1000000;      //Bit 24
            public const int PRICE_MARKET_MASK = 0x10000000;    //Bit 28
            public const int PRICE_OPENING_MASK = 0x20000000;    //Bit 29
            public const int PRICE_MUSTBEFILLED_MASK = 0x40000000;     //Bit 30

            /// <summary>
            /// Positive and nonzero are the same test for these masks, so 0x3 gives true here and
            /// in IsAllOrNone.
            /// </summary>
            public static bool IsLotsOf(int bits)
            {
                return (bits & LOTSOF_MASK) > 0;
            }
            public static bool IsAllOrNone(int bits)
            {
                return (bits & ALLORNONE_MASK) > 0;
            }
            public static bool IsMinimumFillVolume(int bits)
            {
                return (bits & MINIMUMFILLVOLUME_MASK) > 0;
            }
            public static bool IsNonResident(int bits)
            {
                return (bits & NONRESIDENT_MASK) > 0;
            }
            public static bool IsCashSettlement(int bits)
            {
                return (bits & CASHSETTLEMENT_MASK) > 0;
            }
            public static bool IsCashTodaySettlement(int bits)
            {
                return (bits & CASHTODAYSETTLEMENT_MASK) > 0;
            }
            public static bool IsDelayedDateSettlement(int bits)
            {
                return (bits & DELAYEDDATESETTLEMENT_MASK) > 0;
            }
            public static bool IsDerivativeRelatedSettlement(int bits)
            {
                return (bits & DERIVATIVERELATEDSETTLEMENT_MASK) > 0;
            }
            public static bool IsNonNetSettlement(int bits)
            {
                return (bits & NONNETSETTLEMENT_MASK) > 0;
            }
            public static bool IsMarketOrder(int bits)
            {
                return (bits & MARKETORDER_MASK) > 0;
            }
            public static bool IsFirmQuote(int bits)
            {
                return (bits & FIRMQUOTE_MASK) > 0;
            }
            /// <summary>
            /// Bit 24 sits far above the settlement bits, so settlement values up to 0x1FFF never
            /// make this true.
            /// </summary>
            public static bool IsDisplay(int bits)
            {
                return (bits & DISPLAY_MASK) > 0;
            }
            /// <summary>
            /// 0x70000000 sets all three price bits, so IsMarketPrice, IsOpeningPrice and
            /// IsPriceMustBeFilled all return true.
            /// </summary>
            public static bool IsMarketPrice(int bits)
            {
                return (bits & PRICE_MARKET_MASK) > 0;
            }
            public static bool IsOpeningPrice(int bits)
            {
                return (bits & PRICE_OPENING_MASK) > 0;
            }
            public static bool IsPriceMustBeFilled(int bits)
            {
                return (bits & PRICE_MUSTBEFILLED_MASK) > 0;
            }
            /// <summary>
            /// Settlement tests for bits 11 and 12; a value of 0x1800 makes both true and every
            /// other test false.
            /// </summary>
            public static bool IsFutureSettlement(int bits)
            {
                return (bits & FUTURESETTLEMENT_MASK) > 0;
            }
            public static bool IsNextDaySettlement(int bits)
            {
                return (bits & NEXTDAYSETTLEMENT_MASK) > 0;
            }
        }
    }
}
