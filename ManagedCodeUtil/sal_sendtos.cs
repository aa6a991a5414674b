/*
 * Declares four enumerations of shared integer codes: feature privileges, quote-sheet field slots,
 * market scan identifiers and link targets between views. The types hold no state, have no methods
 * and need no call order. A value's meaning rests only on its integer, so renumbering a member
 * changes what any stored, compared or exchanged number stands for.
 */
namespace ManagedCodeUtil
{
    /// <summary>
    /// Members have no explicit values, so C# numbers them from NONE = 0 upward by one in
    /// declaration order. For example, VIEW_GROUPSTRENGTH is 8 and CHART_DRAWTOOLS_FIBONACCI is 9.
    /// Inserting, removing or moving a member renumbers every member after it, while appending at
    /// the end keeps all existing numbers intact.
    /// </summary>
    public enum Privileges
    {
        /// <summary>
        /// NONE is 0, which is also the value of a Privileges field or array element that has never
        /// been assigned.
        /// </summary>
        NONE,
        VIEW_CHART,
        VIEW_QUOTESHEET,
        VIEW_SPREADSELECT,
        VIEW_RISKGRAPH,
        VIEW_OPTIONCHAIN,
        VIEW_TRADESEEKER,
        VIEW_OPTIONSKEW,
        VIEW_GROUPSTRENGTH,

        //CHART
        CHART_DRAWTOOLS_FIBONACCI,
        CHART_STUDIES_HISTORICALVOLATILITY,
        CHART_STUDIES_PRICEOSCILLATOR,
        CHART_STUDIES_PIVOTS,
        CHART_STUDIES_MODIFIED_MFI,
        CHART_STUDIES_MODIFIED_RSI,
        CHART_STUDIES_MODIFIED_STOCHASTIC,
        CHART_STUDIES_GROUP_STRENGTH,
        CHART_STUDIES_USED,
        CHART_FUTURES,

        //TRADESEEKER
        TRADESEEKER_SCANS_BASIC,
        TRADESEEKER_SCANS_FUNDAMENTAL,
        TRADESEEKER_SCANS_OPTIONS_LIMITED,
        TRADESEEKER_SCANS_OPTIONS_FULL,
        TRADESEEKER_FILTERS_SECTORGROUP,

        //OPTIONS SPREADS
        OPTIONSPREADS_BASIC,
        OPTIONSPREADS_LONGSTRADDLE,
        OPTIONSPREADS_LONGBUTTERFLYCALL,
        OPTIONSPREADS_LONGSTRANGLE,
        OPTIONSPREADS_DIAGONALCALENDARCALL,
        OPTIONSPREADS_DIAGONALCALENDARPUT,
        OPTIONSPREADS_CALLRATIOBACKSPREAD,
        OPTIONSPREADS_PUTRATIOBACKSPREAD,

        // COLUMNS
        QUOTESHEET_COLUMNS_BASIC,               // this is with today's data
        QUOTESHEET_COLUMNS_ATR,

        //EXCHANGES
        EXCHANGES_US,
        EXCHANGES_EUROPEAN,

        //V4 PRIVS
        VIEW_LEVEL2,
        VIEW_ORDER_STATUS,
        VIEW_DECAY,
        VIEW_PROJECTION,
        VIEW_OPTION_PROFILE,

        CHART_STUDIES_EXPERIMENTAL,
        CHART_STUDIES_EXPERIMENTAL_TOM,
        TRADESEEKER_SCANS_EXPERIMENTAL,
        TRADESEEKER_SCANS_EXPERIMENTAL_TOM,
        VIEW_CROSS,
        VIEW_TRADE_PROFILE,
        VIEW_STRATEGY_SELECT,   /* Not implemented */

        CHART_STUDY_EWTP,
        CHART_STUDY_OPTVOLMAP,
        CHART_STUDY_WOPTVOLMAP,

        OPTION_FILTERS,             /* With Options Spreads */

        CHART_STUDY_EARNINGS,
        TRADESEEKER_SCANS_EARNINGS,
        STUDY_ERNRPLY,
        STUDY_OPTRPLY,
        OTALINE,
        TRADESEEKER_SCANS_TSU,
        STUDY_JTREND,
        VIEW_RISKGRAPH_COMPARE,
        CHART_STUDIES_TOSC,
        CHART_STUDIES_OPTIONS,
        CHART_STUDIES_TCROSS,
        ADVANCED_COVERED_CALL,
        SPEED_BUMP,
        SPREAD_SELECT_FILTER,
        TRADESEEKER_SCANS_STOCH,
        VIEW_HEATMAP,
        CHART_STUDIES_VANALYSIS,
        CHART_STUDY_OVSTMT,

        VIEW_MY_POSITIONS,
        CHART_STUDY_TOP,

        SPREAD_SELECT_OS_FILTER,

        IDEAL_STRIKE_ZONES,
        ALT_PERIOD_LIST,

        /*Only applicable for internal case usage in DTFILES*/
        DT_GAMMA_SQZ,
        DT_OPTVOLSENT,

        /// <summary>
        /// Counting from NONE, this last member is 77, giving 78 members. The trailing comma is
        /// legal C#, so a new member can be appended below it without editing this line.
        /// </summary>
        CHART_STUDY_EXP_EXT,
    }

    /// <summary>
    /// Every member has an explicit value, so reordering lines changes no numbers. Value 15 has no
    /// member: SSX_YESTERDAY is 14 and SSX_OPENINTEREST jumps to 16.
    /// </summary>
    public enum SSX_FIELDS
    {
        SSX_SYMBOL = 0,
        SSX_NAME = 1,
        SSX_OPEN = 2,
        SSX_HIGH = 3,
        SSX_LOW = 4,
        SSX_TRADE = 5,
        SSX_TRADESIZE = 6,
        SSX_VOLUME = 7,
        SSX_TRADETIME = 8,
        SSX_CHANGE = 9,
        SSX_BID = 10,
        SSX_BIDSIZE = 11,
        SSX_ASK = 12,
        SSX_ASKSIZE = 13,
        SSX_YESTERDAY = 14,
        SSX_OPENINTEREST = 16,
        SSX_52WEEKHIGH = 17,
        SSX_52WEEKLOW = 18,
        SSX_BETA = 19,
        SSX_PERATIO = 20,
        SSX_EPS = 21,
        SSX_DIVIDEND = 22,
        SSX_CHANGEPERCENT = 23,
        SSX_AVGVOL = 24,
        SSX_CONSIDEREDASTRADE = 25,
        SSX_VALUETYPE = 26,
        SSX_SHARESOUTSTANDING = 27,
        SSX_TRADEAFTERHOURS = 28,
        SSX_TRADEAFTERHOURS_CHG = 29,
        SSX_TRADEAFTERHOURS_CHGPCT = 30,
        SSX_BLKTRADECNT1 = 31,
        SSX_BLKTRADEVOL1 = 32,
        SSX_BLKTRADECNT2 = 33,
        SSX_BLKTRADEVOL2 = 34,
        SSX_BLKTRADECNT3 = 35,
        SSX_BLKTRADEVOL3 = 36,
        SSX_TRADEAFTERHOURSSIZE = 37,
        SSX_SPREAD = 38,
        SSX_NEGCONVERSION = 39,
        SSX_POSCONVERSION = 40,
        /// <summary>
        /// SSX_TOTAL is 41, one above the highest field (SSX_POSCONVERSION, 40). A table sized by
        /// it therefore has slots 0 through 40, including the unnamed slot 15.
        /// </summary>
        SSX_TOTAL = 41           //IT IS SET ON START
    };

    /// <summary>
    /// Values are explicit, non-contiguous and not in ascending order in the source. No member is
    /// 0, so default(ScanID) or an unassigned field names no scan. C# allows two members to share a
    /// value, so a new id has to be checked against the whole list, not just its neighbours.
    /// </summary>
    public enum ScanID
    {
	    TopPointGainers = 1,
	    TopPointLosers = 2,
	    TopPercentGainers = 3,
	    TopPercentLosers = 4,
	    New2MonthHighToday = 7,
	    New2MonthLowToday = 8,
	    New52WeekHighToday = 9,
	    New52WeekLowToday = 10,
	    BrokenAbove50DayMAvgToday = 11,
	    BrokenBelow50DayMAvgToday = 12,
	    BrokenAbove200DayMAvgToday = 13,
	    BrokenBelow200DayMAvgToday = 14,
	    TopVolumeStocks = 15,     //Avg. Volume Stocks
	    /// <summary>
	    /// These two ids, 49 and 50, sit between 15 and 16 in the source. Their position in the
	    /// list has no effect on their values.
	    /// </summary>
	    UnusualVolumeStocks = 49,	//TODAY
	    UnusualVolumeStocksTimeBased = 50, //IN PROGRESS, IN PROGRESS

	    LargestGainersDuringPastWeek = 16,
	    LargestLosersDuringPastWeek = 17,
	    LargestGainersDuringPastMonth = 18,
	    LargestLosersDuringPastMonth = 19,
	    TopPointGainersSincetheOpen = 20,
	    TopPointLosersSincetheOpen = 21,
	    TopPercentGainersSincetheOpen = 22,
	    TopPercentLosersSincetheOpen = 23,
	    /// <summary>
	    /// This id and the next lie in the 10000 range even though they are listed among the
	    /// low-numbered scans.
	    /// </summary>
	    BollingerBreakUp = 10054, //DAILY(was 29 and 30)
	    BollingerBreakDown = 10055, //DAILY
	    UpGappersTradingAboveOpen = 24, //HALFTIME
	    DownGappersTradingBelowOpen = 25, //HALFTIME
	    LargestRangesToday = 26,
	    //CUSTOM NEW SCANS Q1 2007

	    DailyBullishDoji = 101,         //DONE
	    DailyBullishEngulfing = 102,    //DONE
	    DailyHammer = 103,              //DONE
	    DailyBullishHarami = 104,       //DONE
	    DailyMorningStar = 105,         //DONE
	    DailyBearishDoji = 106,         //DONE
	    DailyBearishEngulfing = 107,    //DONE
	    DailyDarkCloudCover = 108,      //DONE
	    DailyHangingMan = 109,          //DONE
	    DailyBearishHarami = 110,       //DONE
	    DailyEveningStar = 111,         //DONE

	    WeeklyBullishDoji = 201,        //DONE
	    WeeklyBullishEngulfing = 202,   //DONE
	    WeeklyHammer = 203,             //DONE
	    WeeklyBullishHarami = 204,      //DONE
	    WeeklyMorningStar = 205,        //DONE
	    WeeklyBearishDoji = 206,        //DONE
	    WeeklyBearishEngulfing = 207,   //DONE
	    WeeklyDarkCloudCover = 208,     //DONE
	    WeeklyHangingMan = 209,         //DONE
	    WeeklyBearishHarami = 210,      //DONE
	    WeeklyEveningStar = 211,        //DONE

	    // DON'T DELETE
	    //TRENDS	/* Independent Scans in development This index must be higher than COMPOSITE_CUSTOM_SCAN_ID LABELS 101-201 are reserved */

	    ThreeBarReversalUp = 11006,			// Replaces Reversals #2002
	    ThreeBarReversalUpwarning = 11002,
	    ThreeBarReversalDown = 11007,		// Replaces Reversals #2003
	    ThreeBarReversalDownwarning = 11003,

	    /// <summary>
	    /// Each yesterday variant is its today value plus 8, e.g. TwoBarLow 9301 and
	    /// TwoBarLowYesterday 9309. Values 9307 and 9308 are unused.
	    /// </summary>
	    TwoBarLow = 9301,
	    TwoBarHigh = 9302,
	    ThreeBarLow = 9303,
	    ThreeBarHigh = 9304,
	    FiveBarLow = 9305,
	    FiveBarHigh = 9306,
	    TwoBarLowYesterday = 9309,
	    TwoBarHighYesterday = 9310,
	    ThreeBarLowYesterday = 9311,
	    ThreeBarHighYesterday = 9312,
	    FiveBarLowYesterday = 9313,
	    FiveBarHighYesterday = 9314,

	    TodayHighGreaterYesterdayHigh = 9342,
	    TodayLowLessYesterdayLow = 9343,

	    //search OPTION_BEGIN
	    TopPointOptionGainers = 10059,
	    TopPointOptionLosers = 10060,
	    TopVolumeOptions = 10061,
	    StockswithTopOptionVolume = 10065,
	    StockswithTopCallOptionVolume = 10066,
	    StockswithTopPutOptionVolume = 10067,
	    TopIncreaseInOptionVolumePrevDay = 10072,
	    TopIncreaseInOptionVolume20DayAvg = 10074,
	    /// <summary>
	    /// Listing order and values differ here: the previous-day open-interest id 10073 sits
	    /// between 10072 and 10074.
	    /// </summary>
	    TopIncreaseInOptionOpenInterestPrevDay = 10073,
	    TopIncreaseInOptionOpenInterest20DayAvg = 10075,

	    TopIncreaseIn20DayHV = 10012,
	    TopDecreaseIn20DayHV = 10013,
	    TopIncreaseIn20DayHVIn5Days = 10014,
	    TopDecreaseIn20DayHVIn5Days = 10015,

	    Highest20DayHV = 10008,
	    Lowest20DayHV = 10009,

	    TopPositiveCIVSpread = 10016,
	    TopNegativeCIVSpread = 10017,
	    /// <summary>
	    /// Each 80/20 pair takes adjacent values: call 10018/10019, put 10020/10021, mean
	    /// 10022/10023 and 45-day HV 10032/10033. The source lists all 80s first, then all 20s.
	    /// </summary>
	    CIVCallRange80 = 10018,
	    CIVPutRange80 = 10020,
	    CIVMeanRange80 = 10022,
	    FortyFiveDayHVRange80 = 10032,
	    CIVCallRange20 = 10019,
	    CIVPutRange20 = 10021,
	    CIVMeanRange20 = 10023,
	    FortyFiveDayHVRange20 = 10033,

	    TopIncreaseInCIVCallIn5Days = 10024,
	    TopDecreaseInCIVCallIn5Days = 10025,
	    TopIncreaseInCIVPutIn5Days = 10026,
	    TopDecreaseInCIVPutIn5Days = 10027,
	    TopIncreaseInCIVMeanIn5Days = 10028,
	    TopDecreaseInCIVMeanIn5Days = 10029,
	    TopIncreaseInCIVSpreadIn5Days = 10030,
	    TopDecreaseInCIVSpreadIn5Days = 10031,

	    StocksWithOverpricedOptionsPosCIVMeanHV45 = 10039,
	    CIVMeanHV45Above2STD = 10057,
	    OptionsForCIVMeanHV45Above2STD = 10063,

	    StocksWithUnderpricedOptionsNegCIVMeanHV45 = 10040,
	    CIVMeanHV45Below2STD = 10058,
	    OptionsForCIVMeanHV45Below2STD = 10064,

	    CALLPotentialCandidates = 10034,
	    PUTPotentialCandidates = 10035,
	    COVEREDCALLPotentialCandidates = 10036,

	    DTFibonacciRatioLongDaily = 10037,
	    DTFibonacciRatioShortDaily = 10038,
	    DTFibonacciRatioLongWeekly = 10041,
	    DTFibonacciRatioShortWeekly = 10042,

	    /// <summary>
	    /// In value order the four skew scans alternate smile and frown: call smile 10068, call
	    /// frown 10069, put smile 10070, put frown 10071. The source instead groups them by shape.
	    /// </summary>
	    VolatilitySkewSmileCallFrontMonth = 10068,
	    VolatilitySkewSmilePutFrontMonth = 10070,
	    VolatilitySkewFrownCallFrontMonth = 10069,
	    VolatilitySkewFrownPutFrontMonth = 10071,
    };

    /// <summary>
    /// Values run 0 through 5 with no gaps. LINK_CHART, at 0, is also what an unassigned field of
    /// this type holds.
    /// </summary>
    public enum PELRIREL_LINKTYPE
    {
	    LINK_CHART		    = 0,	//Used for Riskgraph "view chart"
	    LINK_RISKGRAPH	    = 1,
	    LINK_SKEWTOOL	    = 2,	//Used for NEW skew tool
	    LINK_OPTIONCHAIN	= 3,	//Used for custom skew tool (option chain)
	    LINK_SPREADSELECT	= 4,
	    LINK_BROADCAST	    = 5,	//Used for quote lookup update (equity or option)
    }

}
