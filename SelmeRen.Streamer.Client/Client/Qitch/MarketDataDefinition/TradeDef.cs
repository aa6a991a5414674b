/*
 * Byte offsets in an 88-byte type 3 trade body plus masks and tests for its four-byte flags at 38.
 * Widths follow from the gaps: timestamp, price, accumulated volume, match ID, VWAP and both
 * decimal fields take eight bytes; symbol, size, sequence number, flags and both MMIDs four;
 * indicator, tick and range indicator one; the exchange code five.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class TradeDef
    {
        public const int TYPEID = 3;

        public const int TIMESTAMP_OFFSET = 0;
        public const int SYMBOL_OFFSET = 8;
        public const int PRICE_OFFSET = 12;
        public const int SIZE_OFFSET = 20;
        public const int INDICATOR_OFFSET = 24;
        public const int TICK_OFFSET = 25;
        public const int ACCUMULATEDVOLUME_OFFSET = 26;
        public const int SEQUENCENUMBER_OFFSET = 34;
        public const int FLAGS_OFFSET = 38;
        public const int BUYERMMID_OFFSET = 42;
        public const int SELLERMMID_OFFSET = 46;
        public const int RANGEINDICATOR_OFFSET = 50;
        public const int MATCHID_OFFSET = 51;
        public const int VWAP_OFFSET = 59;
        public const int EXCODE_OFFSET = 67;
        public const int DECIMALSIZE_OFFSET = 72;
        public const int DECIMALACCUMULATEDVOLUME_OFFSET = 80;

        public const int LENGTH = 88;

        /// <summary>
        /// Each test ANDs one mask and checks for a positive result, which holds because no mask
        /// reaches bit 31. The masks cover bits 8, 9 and 12 to 27 and may be combined: 0x110000
        /// makes IsOpen and IsATrade true and every other test false.
        /// </summary>
        public class Flags
        {
            public const int OPEN_MASK = 0x100000;	//Bit 20
            public const int HIGH_MASK = 0x200000;	//Bit 21
            public const int LOW_MASK = 0x400000;	//Bit 22
            public const int CLOSE_MASK = 0x800000;	//Bit 23
            public const int UPDATEVOLUME_MASK = 0x1000000;	//Bit 24
            public const int CANCEL_MASK = 0x2000000;	//Bit 25
            public const int FROMBOOK_MASK = 0x4000000;	//Bit 26
            public const int FROMFRESH_MASK = 0x8000000;	//Bit 27

            /// <summary>
            /// Bits 16 to 19 and the lower bits follow; none repeats a bit from the group above, so
            /// each test stays independent.
            /// </summary>
            public const int ISATRADE_MASK = 0x10000;	//Bit 16
            public const int INCREMENTVOLUME_MASK = 0x20000;	//Bit 17
            public const int UPDATEAFTERHOURS_MASK = 0x40000;	//Bit 18
            public const int UPDATELAST_MASK = 0x80000;	//Bit 19
            /// <summary>
            /// AFTERHOURSTRADE and TRADETHROUGHEXEMPT are single-bit masks like the rest despite
            /// lacking the _MASK suffix, and the tests below use them the same way.
            /// </summary>
            public const int AFTERHOURSTRADE = 0x1000; //Bit 12
            public const int IGNOREHIGHLOW_MASK = 0x2000;	//Bit 13
            public const int PARTICIPANTONLY_MASK = 0x4000;	//Bit 14 (aka I)
            public const int BLOCKTRADE_MASK = 0x8000;	//Bit 15 (aka O)
            public const int IGNOREOPEN_MASK = 0x100;	//Bit 8  (aka C)
            public const int TRADETHROUGHEXEMPT = 0x200;	//Bit 9

            public static bool IsOpen(int bits)
            {
                return (bits & OPEN_MASK) > 0;
            }
            public static bool IsHigh(int bits)
            {
                return (bits & HIGH_MASK) > 0;
            }
            public static bool IsLow(int bits)
            {
                return (bits & LOW_MASK) > 0;
            }
            public static bool IsClose(int bits)
            {
                // Bits 20 to 23 are tested separately, so a trade flagged 0xF00000 reports open,
                // high, low and close at once.
                return (bits & CLOSE_MASK) > 0;
            }
            public static bool IsUpdateVolume(int bits)
            {
                return (bits & UPDATEVOLUME_MASK) > 0;
            }
            public static bool IsCancel(int bits)
            {
                return (bits & CANCEL_MASK) > 0;
            }
            public static bool IsFromBook(int bits)
            {
                return (bits & FROMBOOK_MASK) > 0;
            }
            public static bool IsFromFresh(int bits)
            {
                return (bits & FROMFRESH_MASK) > 0;
            }
            public static bool IsATrade(int bits)
            {
                // Bit 16 only, so 0x10000 alone returns true here while IsIncrementVolume, bit 17,
                // stays false.
                return (bits & ISATRADE_MASK) > 0;
            }
            public static bool IsIncrementVolume(int bits)
            {
                return (bits & INCREMENTVOLUME_MASK) > 0;
            }
            public static bool IsUpdateAfterHours(int bits)
            {
                return (bits & UPDATEAFTERHOURS_MASK) > 0;
            }
            public static bool IsUpdateLast(int bits)
            {
                return (bits & UPDATELAST_MASK) > 0;
            }
            public static bool IsAfterHoursTrade(int bits)
            {
                // Bit 12 only; a value of 0x40000, bit 18, makes IsUpdateAfterHours true but this
                // test false.
                return (bits & AFTERHOURSTRADE) > 0;
            }
            public static bool IsIgnoreHighLow(int bits)
            {
                return (bits & IGNOREHIGHLOW_MASK) > 0;
            }
            public static bool IsParticipantOnly(int bits)
            {
                return (bits & PARTICIPANTONLY_MASK) > 0;
            }
            public static bool IsBlockTrade(int bits)
            {
                return (bits & BLOCKTRADE_MASK) > 0;
            }
            public static bool IsIgnoreOpen(int bits)
            {
                // Bits 8 and 9 are the lowest masks; 0x300 makes IsIgnoreOpen and
                // IsTradeThroughExempt both true.
                return (bits & IGNOREOPEN_MASK) > 0;
            }
            public static bool IsTradeThroughExempt(int bits)
            {
                return (bits & TRADETHROUGHEXEMPT) > 0;
            }
        }
    }
}
