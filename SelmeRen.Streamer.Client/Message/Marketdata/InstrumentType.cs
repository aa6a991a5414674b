/*
 * Instrument categories; NA through FUTURE_SPREAD take the implicit values 0 to 17.
 */
namespace SelmeRen.Streamer.Message.Marketdata
{
    public enum InstrumentType
    {
        NA,
        CASH,
        BOND,
        COMPOSITE,
        FUTURE,
        FUTURE_OPTIONS,
        FOREX,
        INDEX,
        MUTUAL_FUND,
        MONEY_MARKET_FUND,
        MARKET_STAT,
        EQUITY,
        EQUITY_OPTION,
        GOVT_BOND,
        MUNI_BOND,
        CORP_BOND,
        ETF,
        FUTURE_SPREAD,
        /// <summary>
        /// The last three use char codes, so OPTION_ROOT is 97, UNKNOWN 98 and RATE 99, well clear
        /// of 0 to 17.
        /// </summary>
        OPTION_ROOT = 'a',
        UNKNOWN = 'b',
        RATE = 'c'
    }
}
