/*
 * Holds a read-only quote record, three enums of integer codes, and a static table of scan menu
 * entries. ZenithQuote gets all its values from one constructor and cannot change afterwards.
 * ScanNumMenu builds its table once, from SNE calls in a static field initializer. Every
 * GetEntries call then hands back that same array. The enums have explicit or chained integer
 * values, so a member's value depends on how it is written, not on where it sits. Nothing in these
 * types calls across to another except ScanNumMenu's own methods.
 */
using System;
using ManagedCodeUtil;

namespace ManagedCodeUtil
{
    /// <summary>
    /// Every field is public readonly, so only the constructor below can set values, and a copy
    /// made by assignment stays fixed too. default(ZenithQuote) or new ZenithQuote() skips that
    /// constructor and gives false, null strings, zero numbers and a default DateTime. A reader
    /// therefore can't tell an unfilled quote from one whose prices really are zero.
    /// </summary>
    public struct ZenithQuote
    {
        // zenith defaults
        public readonly Boolean isStatic;
        /// <summary>
        /// Stored exactly as passed. The constructor makes no null or empty check, so symbol or
        /// companyName may be null in a built quote.
        /// </summary>
        public readonly String symbol;
        public readonly String companyName;
        /// <summary>
        /// open, high and low are copied as given, with no check that low &lt;= open &lt;= high.
        /// Callers must not assume that ordering holds.
        /// </summary>
        public readonly Double open;
        public readonly Double high;
        public readonly Double low;
        /// <summary>
        /// Kept as passed, with its DateTimeKind unchanged. No time zone conversion happens here.
        /// </summary>
        public readonly DateTime tradeTime;
        public readonly Double trade;
        /// <summary>
        /// Volumes and sizes are Double rather than integer types. A count beyond int range still
        /// fits, and a fractional value is kept without rounding.
        /// </summary>
        public readonly Double tradeVolume;
        public readonly Double totalVolume;
        public readonly Double bid;
        public readonly Double bidSize;
        public readonly Double ask;
        public readonly Double askSize;
        public readonly Double openInterest;

        // zenith options stuff
        public readonly Double net;
        /// <summary>
        /// net and netpct are stored side by side; neither is computed from the other or from trade
        /// and hst_close. A caller that sets one must supply a matching value for the other.
        /// </summary>
        public readonly Double netpct;
        public readonly Double hst_close;
        /// <summary>
        /// high52 and low52 are separate from the day's high and low fields above. Nothing checks
        /// that the day's range lies inside the 52-week range.
        /// </summary>
        public readonly Double high52;
        public readonly Double low52;
        public readonly Double EPS;
        /// <summary>
        /// peRatio is taken as given, not computed as trade divided by EPS. A zero EPS therefore
        /// produces no division here, and a NaN or Infinity passed in is kept unchanged.
        /// </summary>
        public readonly Double peRatio;
        public readonly Double dividend;

        /// <summary>
        /// Takes 23 arguments in field declaration order. Most of them are Double, so swapping two
        /// neighbours such as bid and bidSize, or high52 and low52, compiles and runs without
        /// error. Named arguments at the call site keep them straight.
        /// </summary>
        public ZenithQuote(
                            Boolean _isStatic,
                            String _symbol,
                            String _companyName,
                            Double _open,
                            Double _high,
                            Double _low,
                            DateTime _tradeTime,
                            Double _trade,
                            Double _tradeVolume,
                            Double _totalVolume,
                            Double _bid,
                            Double _bidSize,
                            Double _ask,
                            Double _askSize,
                            Double _openInterest,
                            Double _net,
                            Double _netpct,
                            Double _hst_close,
                            Double _high52,
                            Double _low52,
                            Double _EPS,
                            Double _peRatio,
                            Double _dividend )
        {
            // A readonly field can only be set in this constructor. Adding a field means adding a
            // parameter and an assignment here, or the field stays at its default in every
            // instance.
            isStatic = _isStatic;
            // companyName is assigned before symbol, the reverse of the parameter order. Each line
            // only copies one value, so the order has no effect.
            companyName = _companyName;
            symbol = _symbol;
            open = _open;
            high = _high;
            low = _low;
            tradeTime = _tradeTime;
            trade = _trade;
            tradeVolume = _tradeVolume;
            totalVolume = _totalVolume;
            bid = _bid;
            bidSize = _bidSize;
            ask = _ask;
            askSize = _askSize;
            openInterest = _openInterest;
            net = _net;
            netpct = _netpct;
            hst_close = _hst_close;
            high52 = _high52;
            low52 = _low52;
            EPS = _EPS;
            peRatio = _peRatio;
            dividend = _dividend;
        }

    }

    /// <summary>
    /// Each member after the first is defined as the previous member plus one, so the values run 0
    /// through 11 in declaration order.
    /// </summary>
    public enum FEED_STATUS
    {
        /// <summary>
        /// FS_IDLE is 0, so default(FEED_STATUS) and an unset field read as idle. Other values:
        /// FS_CONNECTED is 2, FS_ERROR is 4, FS_BAD_USER_PASSWORD is 8, FS_EXCEEDED_LIMIT is 11.
        /// Inserting a member shifts every later value up by one, which changes any number already
        /// stored or exchanged.
        /// </summary>
        FS_IDLE = 0,
        FS_CONNECTING = (FS_IDLE + 1),
        FS_CONNECTED = (FS_CONNECTING + 1),
        FS_DISCONNECTED = (FS_CONNECTED + 1),
        FS_ERROR = (FS_DISCONNECTED + 1),
        /// <summary>
        /// FS_NOT_ENTITLED (5) and FS_FEED_NOT_ENTITLED (6) are distinct values; no two members
        /// here share a number.
        /// </summary>
        FS_NOT_ENTITLED = (FS_ERROR + 1),
        FS_FEED_NOT_ENTITLED = (FS_NOT_ENTITLED + 1),
        FS_FEED_DUPLICATE_LOGIN = (FS_FEED_NOT_ENTITLED + 1),
        FS_BAD_USER_PASSWORD = (FS_FEED_DUPLICATE_LOGIN + 1),
        FS_SERVER_ERROR = (FS_BAD_USER_PASSWORD + 1),
        FS_DEGRADED = (FS_SERVER_ERROR + 1),
        /// <summary>
        /// Being last, this holds the highest value, 11. A member appended after it would become 12
        /// without changing any earlier value.
        /// </summary>
        FS_EXCEEDED_LIMIT = (FS_DEGRADED + 1)
    };

    /// <summary>
    /// Every value here is written out, not chained, so reordering the lines changes nothing. The
    /// values are not contiguous.
    /// </summary>
    public enum FEED_PERIOD
    {
        PERIOD_MONTHLY = -2,
        PERIOD_WEEKLY = -1,
        /// <summary>
        /// PERIOD_DAILY is 0, so default(FEED_PERIOD) reads as daily.
        /// </summary>
        PERIOD_DAILY = 0,
        /// <summary>
        /// Declared last but holds the lowest value, -100. Casting another int, such as
        /// (FEED_PERIOD)1, yields an unnamed value for which Enum.IsDefined returns false.
        /// </summary>
        PERIOD_MULTIDAY = -100
    };
}

/// <summary>
/// Sits in the global namespace, outside ManagedCodeUtil. The using directive at the top lets it
/// name types from that namespace without qualification.
/// </summary>
public class ScanNumMenu
{
    /// <summary>
    /// Returns the shared static array itself, not a copy, in declaration order. A caller that
    /// writes to an element changes what every later caller sees.
    /// </summary>
    static public scannummenuentry[] GetEntries()
    {
        return s_scannummenuentries;
    }
    /// <summary>
    /// Builds one menu entry from its four arguments. It is called from the static field
    /// initializer during type initialization, so it must not read static fields of this class,
    /// which may still hold defaults then.
    /// </summary>
    static public scannummenuentry SNE( ScanID    scannum,
                                        String    category,
                                        String    description,
                                        Privileges privileges )
    {
        // new zeroes all four fields before they are overwritten. Nulls passed for category or
        // description are stored as null.
        scannummenuentry   entry = new scannummenuentry();

        entry.scannum_ = scannum;
        entry.category_ = category;
        entry.description_ = description;
        entry.privileges_ = privileges;

        // The struct is returned by value, so each array slot gets its own copy with no link back
        // to this local.
        return entry;
    }

    /// <summary>
    /// A mutable struct with public fields. entries[i].category_ = x writes into the array slot,
    /// but the same write on a local copy or a foreach variable changes only that copy.
    /// </summary>
    public struct scannummenuentry
    {
        /// <summary>
        /// The key of the entry. Each row of the table uses a different ScanID, while descriptions
        /// repeat across categories.
        /// </summary>
        public ScanID     scannum_;
        /// <summary>
        /// Stored per entry as literal text, not a shared constant. Entries meant to share a
        /// category must repeat identical spelling, such as "Gaps/Range".
        /// </summary>
        public String    category_;
        /// <summary>
        /// Not unique on its own: "Hammer" and "Bullish Engulfing" appear under both the daily and
        /// weekly bullish candlestick categories. Telling them apart needs scannum_ or the category
        /// as well.
        /// </summary>
        public String    description_;
        /// <summary>
        /// Set per entry and independent of category. The first 25 "Basic Scan" rows use
        /// TRADESEEKER_SCANS_BASIC, the last 10 use TRADESEEKER_SCANS_OPTIONS_FULL, and the four 3
        /// Bar Reversal rows use TRADESEEKER_SCANS_OPTIONS_LIMITED.
        /// </summary>
        public Privileges privileges_;
    }
    /// <summary>
    /// Built once when the type is initialized, before GetEntries can read it. Rows of one category
    /// are contiguous, so a reader walking the array in order meets each category as one run.
    /// Counts: 35 Basic Scan, 6 Momentum Scan, 3 Gaps/Range, 22 candlestick rows across four
    /// categories, 18 Reversal Signal and 29 Advanced Scan, for 113 in all. The trailing comma
    /// after the last row is legal in an array initializer.
    /// </summary>
    static private scannummenuentry[]  s_scannummenuentries =
    {
        SNE(ScanID.TopPointGainers,                     "Basic Scan","Top Point Gainers", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPointLosers,                      "Basic Scan","Top Point Losers", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPercentGainers,                   "Basic Scan","Top Percent Gainers", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPercentLosers,                    "Basic Scan","Top Percent Losers", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.New2MonthHighToday,                  "Basic Scan","New 2 Month High Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.New2MonthLowToday,                   "Basic Scan","New 2 Month Low Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.New52WeekHighToday,                  "Basic Scan","New 52 Week High Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.New52WeekLowToday,                   "Basic Scan","New 52 Week Low Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.BrokenAbove50DayMAvgToday,           "Basic Scan","Broken Above 50 Day MAvg Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.BrokenBelow50DayMAvgToday,           "Basic Scan","Broken Below 50 Day MAvg Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.BrokenAbove200DayMAvgToday,          "Basic Scan","Broken Above 200 Day MAvg Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.BrokenBelow200DayMAvgToday,          "Basic Scan","Broken Below 200 Day MAvg Today", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopVolumeStocks,                     "Basic Scan","Top Volume Stocks", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.UnusualVolumeStocks,                 "Basic Scan","Unusual Volume Stocks", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.UnusualVolumeStocksTimeBased,        "Basic Scan","Unusual Volume Stocks (Time Based)", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.LargestGainersDuringPastWeek,        "Basic Scan","Largest % Gainers During Past Week", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.LargestLosersDuringPastWeek,         "Basic Scan","Largest % Losers During Past Week", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.LargestGainersDuringPastMonth,       "Basic Scan","Largest % Gainers During Past Month", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.LargestLosersDuringPastMonth,        "Basic Scan","Largest % Losers During Past Month", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPointOptionGainers,               "Basic Scan","Top Point Option Gainers", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPointOptionLosers,                "Basic Scan","Top Point Option Losers", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopVolumeOptions,                    "Basic Scan","Top Volume Options", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.StockswithTopOptionVolume,           "Basic Scan","Stocks with Top Option Volume", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.StockswithTopCallOptionVolume,       "Basic Scan","Stocks with Top Call Option Volume", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.StockswithTopPutOptionVolume,        "Basic Scan","Stocks with Top Put Option Volume", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopIncreaseInOptionVolumePrevDay,    "Basic Scan","Top % Increase In Option Volume (Prev Day)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInOptionVolume20DayAvg,   "Basic Scan","Top % Increase In Option Volume (20 Day Avg)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInOptionOpenInterestPrevDay,"Basic Scan","Top % Increase In Option Open Interest (Prev Day)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInOptionOpenInterest20DayAvg,"Basic Scan","Top % Increase In Option Open Interest (20 Day Avg)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseIn20DayHV,                "Basic Scan","Top % Increase In 20 Day HV", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopDecreaseIn20DayHV,                "Basic Scan","Top % Decrease In 20 Day HV", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseIn20DayHVIn5Days,         "Basic Scan","Top % Increase In 20 Day HV In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopDecreaseIn20DayHVIn5Days,         "Basic Scan","Top % Decrease In 20 Day HV In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.Highest20DayHV,                      "Basic Scan","Highest 20 Day HV", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.Lowest20DayHV,                       "Basic Scan","Lowest 20 Day HV", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),

        // momentum scan
        SNE(ScanID.TopPointGainersSincetheOpen,         "Momentum Scan","Top Point Gainers Since the Open", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPointLosersSincetheOpen,          "Momentum Scan","Top Point Losers Since the Open", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPercentGainersSincetheOpen,       "Momentum Scan","Top Percent Gainers Since the Open", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TopPercentLosersSincetheOpen,        "Momentum Scan","Top Percent Losers Since the Open", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.BollingerBreakUp,                    "Momentum Scan","Bollinger Break (Up)", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.BollingerBreakDown,                  "Momentum Scan","Bollinger Break (Down)", Privileges.TRADESEEKER_SCANS_BASIC),

        // gap/range scan
        SNE(ScanID.UpGappersTradingAboveOpen,           "Gaps/Range","Up Gappers Trading Above Open", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DownGappersTradingBelowOpen,         "Gaps/Range","Down Gappers Trading Below Open", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.LargestRangesToday,                  "Gaps/Range","Largest Ranges Today", Privileges.TRADESEEKER_SCANS_BASIC),

        // candlestick patterns
        SNE(ScanID.DailyBullishDoji,                    "Daily Bullish Candlestick","Bullish Daily Doji", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyBullishEngulfing,               "Daily Bullish Candlestick","Bullish Engulfing", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyHammer,                         "Daily Bullish Candlestick","Hammer", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyBullishHarami,                  "Daily Bullish Candlestick","Bullish Harami", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyMorningStar,                    "Daily Bullish Candlestick","Morning Star", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyBearishDoji,                    "Daily Bearish Candlestick","Bearish Daily Doji", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyBearishEngulfing,               "Daily Bearish Candlestick","Bearish Engulfing", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyDarkCloudCover,                 "Daily Bearish Candlestick","Dark Cloud Cover", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyHangingMan,                     "Daily Bearish Candlestick","Hanging Man", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyBearishHarami,                  "Daily Bearish Candlestick","Bearish Harami", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.DailyEveningStar,                    "Daily Bearish Candlestick","Evening Star", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyBullishDoji,                   "Weekly Bullish Candlestick","Bullish Weekly Doji", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyBullishEngulfing,              "Weekly Bullish Candlestick","Bullish Engulfing", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyHammer,                        "Weekly Bullish Candlestick","Hammer", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyBullishHarami,                 "Weekly Bullish Candlestick","Bullish Harami", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyMorningStar,                   "Weekly Bullish Candlestick","Morning Star", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyBearishDoji,                   "Weekly Bearish Candlestick","Bearish Weekly Doji", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyBearishEngulfing,              "Weekly Bearish Candlestick","Bearish Engulfing", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyDarkCloudCover,                "Weekly Bearish Candlestick","Dark Cloud Cover", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyHangingMan,                    "Weekly Bearish Candlestick","Hanging Man", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyBearishHarami,                 "Weekly Bearish Candlestick","Bearish Harami", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.WeeklyEveningStar,                   "Weekly Bearish Candlestick","Evening Star", Privileges.TRADESEEKER_SCANS_BASIC),
        
        // reversal signals
        SNE(ScanID.ThreeBarReversalUp,                  "Reversal Signal","3 Bar Reversal Up", Privileges.TRADESEEKER_SCANS_OPTIONS_LIMITED),
        SNE(ScanID.ThreeBarReversalUpwarning,           "Reversal Signal","3 Bar Reversal Up (warning)", Privileges.TRADESEEKER_SCANS_OPTIONS_LIMITED),
        SNE(ScanID.ThreeBarReversalDown,                "Reversal Signal","3 Bar Reversal Down", Privileges.TRADESEEKER_SCANS_OPTIONS_LIMITED),
        SNE(ScanID.ThreeBarReversalDownwarning,         "Reversal Signal","3 Bar Reversal Down (warning)", Privileges.TRADESEEKER_SCANS_OPTIONS_LIMITED),
        SNE(ScanID.TwoBarLow,                           "Reversal Signal","2 Bar Low", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TwoBarHigh,                          "Reversal Signal","2 Bar High", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.ThreeBarLow,                         "Reversal Signal","3 Bar Low", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.ThreeBarHigh,                        "Reversal Signal","3 Bar High", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.FiveBarLow,                          "Reversal Signal","5 Bar Low", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.FiveBarHigh,                         "Reversal Signal","5 Bar High", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TwoBarLowYesterday,                  "Reversal Signal","2 Bar Low Yesterday", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TwoBarHighYesterday,                 "Reversal Signal","2 Bar High Yesterday", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.ThreeBarLowYesterday,                "Reversal Signal","3 Bar Low Yesterday", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.ThreeBarHighYesterday,               "Reversal Signal","3 Bar High Yesterday", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.FiveBarLowYesterday,                 "Reversal Signal","5 Bar Low Yesterday", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.FiveBarHighYesterday,                "Reversal Signal","5 Bar High Yesterday", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TodayHighGreaterYesterdayHigh,       "Reversal Signal","Today High > Yesterday High", Privileges.TRADESEEKER_SCANS_BASIC),
        SNE(ScanID.TodayLowLessYesterdayLow,            "Reversal Signal","Today Low < Yesterday Low", Privileges.TRADESEEKER_SCANS_BASIC),

        // advanced scan
        SNE(ScanID.CIVCallRange80,                      "Advanced Scan", "CIV Call Range > 80", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.CIVPutRange80,                       "Advanced Scan", "CIV Put Range > 80", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.CIVMeanRange80,                      "Advanced Scan", "CIV Mean Range > 80", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.FortyFiveDayHVRange80,               "Advanced Scan", "45 Day HV Range > 80", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.CIVCallRange20,                      "Advanced Scan", "CIV Call Range < 20", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.CIVPutRange20,                       "Advanced Scan", "CIV Put Range < 20", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.CIVMeanRange20,                      "Advanced Scan", "CIV Mean Range < 20", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.FortyFiveDayHVRange20,               "Advanced Scan", "45 Day HV Range < 20", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInCIVCallIn5Days,         "Advanced Scan", "Top % Increase In CIV Call In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopDecreaseInCIVCallIn5Days,         "Advanced Scan", "Top % Decrease In CIV Call In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInCIVPutIn5Days,          "Advanced Scan", "Top % Increase In CIV Put In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopDecreaseInCIVPutIn5Days,          "Advanced Scan", "Top % Decrease In CIV Put In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInCIVMeanIn5Days,         "Advanced Scan", "Top % Increase In CIV Mean In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopDecreaseInCIVMeanIn5Days,         "Advanced Scan", "Top % Decrease In CIV Mean In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopIncreaseInCIVSpreadIn5Days,       "Advanced Scan", "Top % Increase In CIV Spread In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.TopDecreaseInCIVSpreadIn5Days,       "Advanced Scan", "Top % Decrease In CIV Spread In 5 Days", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.StocksWithOverpricedOptionsPosCIVMeanHV45,"Advanced Scan", "Stocks w/ Overpriced Options (Pos:CIV Mean-HV45)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.StocksWithUnderpricedOptionsNegCIVMeanHV45,"Advanced Scan", "Stocks w/ Underpriced Options (Neg:CIV Mean-HV45)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.CALLPotentialCandidates,             "Advanced Scan", "CALL (Potential Candidates)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.PUTPotentialCandidates,              "Advanced Scan", "PUT (Potential Candidates)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.COVEREDCALLPotentialCandidates,      "Advanced Scan", "COVERED CALL (Potential Candidates)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.DTFibonacciRatioLongDaily,           "Advanced Scan", "DT Fibonacci Ratio Long (Daily)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.DTFibonacciRatioShortDaily,          "Advanced Scan", "DT Fibonacci Ratio Short (Daily)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.DTFibonacciRatioLongWeekly,          "Advanced Scan", "DT Fibonacci Ratio Long (Weekly)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.DTFibonacciRatioShortWeekly,         "Advanced Scan", "DT Fibonacci Ratio Short (Weekly)", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.VolatilitySkewSmileCallFrontMonth,   "Advanced Scan", "Volatility Skew Smile Call Front Month", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.VolatilitySkewSmilePutFrontMonth,    "Advanced Scan", "Volatility Skew Smile Put Front Month", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.VolatilitySkewFrownCallFrontMonth,   "Advanced Scan", "Volatility Skew Frown Call Front Month", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
        SNE(ScanID.VolatilitySkewFrownPutFrontMonth,    "Advanced Scan", "Volatility Skew Frown Put Front Month", Privileges.TRADESEEKER_SCANS_OPTIONS_FULL),
    };
}

namespace ManagedCodeUtil
{
    /// <summary>
    /// Values are set explicitly and run 0 through 4. They are not in tenor order.
    /// </summary>
    public enum LIBOR_t
    {
        LIBOR_US_DOLLAR_1_MONTH = 0,
        /// <summary>
        /// The 12-month member is 1, placed between the 1-month (0) and 3-month (2) members. Code
        /// that indexes by these values must follow this numbering, not tenor length.
        /// </summary>
        LIBOR_US_DOLLAR_12_MONTHS = 1,
        LIBOR_US_DOLLAR_3_MONTHS = 2,
        LIBOR_US_DOLLAR_6_MONTHS = 3,
        /// <summary>
        /// Equals the number of members before it. It can bound a loop or size an array indexed by
        /// those members, such as new double[(int)TOTAL_LIBOR_TYPES] with slots 0 through 3. A new
        /// type must be placed before it, with this value raised to match.
        /// </summary>
        TOTAL_LIBOR_TYPES = 4,
    };
}
