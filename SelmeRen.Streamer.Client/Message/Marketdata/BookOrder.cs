/*
 * Order book entry message whose fields are nullable and settable only inside the assembly. It
 * includes a FLAGS helper that tests single bits of the integer Flags value. Each helper ANDs the
 * flags with one mask and reports whether the result is above zero. Callers must unwrap the
 * nullable Flags before passing it in. IsDisplay and OrderChangeType are separate properties set
 * on their own.
 */
using System;

namespace SelmeRen.Streamer.Message.Marketdata
{
    public class BookOrder : MarketdataMessage
    {
        public BookOrder()
        {
        }

        public string Excode { get; internal set; }
        public long? Timestamp { get; internal set; }
        public int? Flags { get; internal set; }
        public long? LastUpdate { get; internal set; }
        public string MarketMakerId { get; internal set; }
        public string OrderId { get; internal set; }
        public string OrderReference { get; internal set; }
        public OrderSide? OrderSide { get; internal set; }
        public double? Price { get; internal set; }
        public int? Size { get; internal set; }

        /// <summary>
        /// Every mask is one positive bit below the sign bit, so flags &amp; mask is either 0 or
        /// the mask itself, and the &gt; 0 test is exact. The private masks are reachable only
        /// through these methods; the internal ones can also be read elsewhere in the assembly.
        /// </summary>
        public static class FLAGS
        {
            private const int ALLORNONE_MASK = 2;
            private const int CASHSETTLEMENT_MASK = 16;
            private const int CASHTODAYSETTLEMENT_MASK = 32;
            private const int DELAYEDDATESETTLEMENT_MASK = 64;
            private const int DERIVATIVERELATEDSETTLEMENT_MASK = 128;
            private const int FIRMQUOTE_MASK = 1024;
            private const int LOTSOF_MASK = 1;
            private const int MARKETORDER_MASK = 512;
            private const int MINIMUMFILLVOLUME_MASK = 4;
            private const int NONNETSETTLEMENT_MASK = 256;
            private const int NONRESIDENT_MASK = 8;
            internal const int DISPLAY_MASK = 0x1000000;
            internal const int PRICE_MARKET_MASK = 0x10000000;
            internal const int PRICE_OPENING_MASK = 0x20000000;
            internal const int PRICE_MUSTBEFILLED_MASK = 0x40000000;
            internal const int FUTURESETTLEMENT_MASK = 2048;
            internal const int NEXTDAYSETTLEMENT_MASK = 4096;

            /// <summary>
            /// Example: flags 1026 is 1024 | 2, so IsAllOrNone and IsFirmQuote return true, while
            /// IsLotsOf returns false.
            /// </summary>
            public static bool IsAllOrNone(int flags)
            {
                return ((flags & ALLORNONE_MASK) > 0);
            }

            public static bool IsCashSettlement(int flags)
            {
                return ((flags & CASHSETTLEMENT_MASK) > 0);
            }

            public static bool IsCashTodaySettlement(int flags)
            {
                return ((flags & CASHTODAYSETTLEMENT_MASK) > 0);
            }

            public static bool IsDelayedDateSettlement(int flags)
            {
                return ((flags & DELAYEDDATESETTLEMENT_MASK) > 0);
            }

            public static bool IsDerivativeRelatedSettlement(int flags)
            {
                return ((flags & DERIVATIVERELATEDSETTLEMENT_MASK) > 0);
            }

            public static bool IsFirmQuote(int flags)
            {
                return ((flags & FIRMQUOTE_MASK) > 0);
            }

            public static bool IsLotsOf(int flags)
            {
                return ((flags & LOTSOF_MASK) > 0);
            }

            public static bool IsMarketOrder(int flags)
            {
                return ((flags & MARKETORDER_MASK) > 0);
            }

            public static bool IsMinimumFillVolume(int flags)
            {
                return ((flags & MINIMUMFILLVOLUME_MASK) > 0);
            }

            public static bool IsNonNetSettlement(int flags)
            {
                return ((flags & NONNETSETTLEMENT_MASK) > 0);
            }

            public static bool IsNonResident(int flags)
            {
                return ((flags & NONRESIDENT_MASK) > 0);
            }

            public static bool IsDisplay(int flags)
            {
                return ((flags & DISPLAY_MASK) > 0);
            }

            public static bool IsMarketPrice(int flags)
            {
                return ((flags & PRICE_MARKET_MASK) > 0);
            }

            public static bool IsOpeningPrice(int flags)
            {
                return ((flags & PRICE_OPENING_MASK) > 0);
            }

            public static bool IsPriceMustBeFilled(int flags)
            {
                // 0x40000000 is the highest bit a positive int allows, so the result still
                // compares above zero when this bit is set.
                return ((flags & PRICE_MUSTBEFILLED_MASK) > 0);
            }

            public static bool IsFutureSettlement(int flags)
            {
                return ((flags & FUTURESETTLEMENT_MASK) > 0);
            }

            public static bool IsNextDaySettlement(int flags)
            {
                return ((flags & NEXTDAYSETTLEMENT_MASK) > 0);
            }
        }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }

        /// <summary>
        /// Set separately and not computed from Flags, so its value comes only from whatever
        /// assigns it, independent of FLAGS.IsDisplay.
        /// </summary>
        public bool? IsDisplay { get; internal set; }
        public ChangeType? OrderChangeType { get; internal set; }
    }
}
