/*
 * Holds one trade print for a symbol: price, size, VWAP, ids, sequence and match numbers, tick,
 * range indicator and an integer Flags bit field. The nested FLAGS class decodes that bit field,
 * with one static test per bit, so callers pass the Flags value into those helpers instead of
 * masking by hand. Fields are nullable and set only inside the assembly, and ToString goes through
 * FMT.Fmt.
 */
using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class Trade : MarketdataMessage
    {
        public Trade() : base()
        {
        }

        public string Excode { get; internal set; }

        public long? Timestamp { get; internal set; }

        public double? AccumulatedVolume { get; internal set; }

        public string BuyerId { get; internal set; }

        /// <summary>
        /// A nullable bit field; unwrap it before calling the FLAGS helpers, for example with
        /// GetValueOrDefault(), which yields 0 when it is absent and makes every helper return
        /// false.
        /// </summary>
        public int? Flags { get; internal set; }

        public char? Indicator { get; internal set; }

        public long? MatchId { get; internal set; }

        public double? Price { get; internal set; }

        public RangeIndicator? RangeIndicator { get; internal set; }

        public string SellerId { get; internal set; }

        public int? SequenceNumber { get; internal set; }

        public double? Size { get; internal set; }

        public Tick? Tick { get; internal set; }

        public double? Vwap { get; internal set; }

        public int? OrderExecutions { get; internal set; }
        public override string ToString()
        {
            return FMT.Fmt(this);
        }

        /// <summary>
        /// Decodes Trade.Flags through private single-bit masks, each checked by its own method.
        /// The bits are distinct, so the tests are independent and several can be true at once. For
        /// example, flags 69632 = 4096 + 65536 gives true for IsAfterHoursTrade and IsATrade and
        /// false for IsBlockTrade.
        /// </summary>
        public static class FLAGS
        {
            //---- HighLow Flags ----//

            private const int IGNOREHIGHLOW_MASK = 1 << 13; //8192
            public static bool IgnoreHighLow(int flags)
            {
                // The highest mask is 1 << 27, so the AND result is never negative; "> 0" is
                // therefore the same test as "!= 0". A mask at bit 31 would need "!= 0".
                return (flags & IGNOREHIGHLOW_MASK) > 0;
            }

            //---- Open Flags ----//

            private const int IGNOREOPEN_MASK = 1 << 8; //256
            public static bool IgnoreOpen(int flags)
            {
                return (flags & IGNOREOPEN_MASK) > 0;
            }

            //---- Status Flags ----//

            private const int ISAFTERHOURSTRADE_MASK = 1 << 12; //4096
            public static bool IsAfterHoursTrade(int flags)
            {
                return (flags & ISAFTERHOURSTRADE_MASK) > 0;
            }

            /// <summary>
            /// Example: flags 65536 gives true here, and flags 65535 gives false, because 65535 has
            /// no bit at or above 16 set.
            /// </summary>
            private const int ISATRADE_MASK = 1 << 16; //65536
            public static bool IsATrade(int flags)
            {
                return (flags & ISATRADE_MASK) > 0;
            }

            private const int ISBLOCKTRADE_MASK = 1 << 15; //32768
            public static bool IsBlockTrade(int flags)
            {
                return (flags & ISBLOCKTRADE_MASK) > 0;
            }

            /// <summary>
            /// The cancel and correction bits (25 and 27) sit next to from-book (26), so check the
            /// shift counts carefully when adding a neighbouring flag.
            /// </summary>
            private const int CANCEL_MASK = 1 << 25; //33554432
            public static bool IsCancel(int flags)
            {
                return (flags & CANCEL_MASK) > 0;
            }

            private const int CLOSE_MASK = 1 << 23; //8388608
            public static bool IsClose(int flags)
            {
                return (flags & CLOSE_MASK) > 0;
            }

            private const int FROMBOOK_MASK = 1 << 26; //67108864
            public static bool IsFromBook(int flags)
            {
                return (flags & FROMBOOK_MASK) > 0;
            }

            private const int CORRECTION_MASK = 1 << 27; //134217728
            public static bool IsCorrection(int flags)
            {
                return (flags & CORRECTION_MASK) > 0;
            }

            private const int HIGH_MASK = 1 << 21; //2097152
            public static bool IsHigh(int flags)
            {
                return (flags & HIGH_MASK) > 0;
            }

            private const int INCREMENTVOLUME_MASK = 1 << 17; //131072
            public static bool IsIncrementVolume(int flags)
            {
                return (flags & INCREMENTVOLUME_MASK) > 0;
            }

            private const int LOW_MASK = 1 << 22; //4194304
            public static bool IsLow(int flags)
            {
                return (flags & LOW_MASK) > 0;
            }

            private const int OPEN_MASK = 1 << 20; //1048576
            public static bool IsOpen(int flags)
            {
                return (flags & OPEN_MASK) > 0;
            }

            private const int ISPARTICIPANTONLY_MASK = 1 << 14; //16384
            public static bool IsParticipantOnly(int flags)
            {
                return (flags & ISPARTICIPANTONLY_MASK) > 0;
            }

            private const int TRADETHROUGHEXEMPT_MASK = 1 << 9; //512
            public static bool IsTradeThroughExempt(int flags)
            {
                return (flags & TRADETHROUGHEXEMPT_MASK) > 0;
            }

            private const int UPDATEAFTERHOURS_MASK = 1 << 18; //262144
            public static bool IsUpdateAfterHours(int flags)
            {
                return (flags & UPDATEAFTERHOURS_MASK) > 0;
            }

            private const int UPDATELAST_MASK = 1 << 19; //524288
            public static bool IsUpdateLast(int flags) 
            {
                return (flags & UPDATELAST_MASK) > 0;
            }

            private const int UPDATEVOLUME_MASK = 1 << 24; //16777216
            public static bool IsUpdateVolume(int flags)
            {
                return (flags & UPDATEVOLUME_MASK) > 0;
            }

            //---- Sequence Flags ----//

            private const int OUTOFSEQUENCE_MASK = 1 << 10; //1024
            /// <summary>
            /// This is the only sequence test; it reads bit 10 alone and ignores every other flag
            /// in the value.
            /// </summary>
            public static bool IsOutOfSequence(int flags)
            {
                return (flags & OUTOFSEQUENCE_MASK) > 0;
            }
        }
    }
}
