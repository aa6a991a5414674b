/*
 * Holds the member name "@T" and the short string ids grouped under it. Ctrl holds ids that start
 * with C, and Data holds ids that start with D.
 */
namespace SelmeRen.Streamer.Client.Json
{
    /// <summary>
    /// The fields are static readonly rather than const, so their values are read at run time and
    /// cannot be used as switch case labels.
    /// </summary>
    internal static class JsonTypeId
	{
		public static readonly string MEMBER_NAME = "@T";

		/// <summary>
		/// Control numbers skip some values, for example C11 and C30. Each string must stay unique,
		/// because two constants with the same value could not be told apart once read back.
		/// </summary>
		public static class Ctrl
		{
			public static readonly string HEARTBEAT = "C1";
			public static readonly string SUBSCRIBE = "C2";
			public static readonly string SUBSCRIBE_RESPONSE = "C3";
			public static readonly string UNSUBSCRIBE_RESPONSE = "C4";
			public static readonly string CONNECT_RESPONSE = "C5";
			public static readonly string CONNECTIONCLOSE = "C6";
			public static readonly string FLOW = "C7";
			public static readonly string SLOW_CONNECTION = "C8";
			public static readonly string INITIAL_DATA_SENT = "C9";
			public static readonly string RESUBSCRIBE_MESSAGE = "C10";
			public static readonly string STATS = "C12";
			/// <summary>
			/// Each response id sits next to the id it answers and has the following number, for
			/// example STATS C12 and STATS_RESPONSE C13.
			/// </summary>
			public static readonly string STATS_RESPONSE = "C13";
			public static readonly string EXCHANGE_SUBSCRIBE = "C14";
			public static readonly string EXCHANGE_RESPONSE = "C15";
			public static readonly string EXCHANGE_UNSUBSCRIBE_RESPONSE = "C16";
			public static readonly string NEWS_SUBSCRIBE = "C17";
			public static readonly string NEWS_SUBSCRIBE_RESPONSE = "C18";
			public static readonly string ALERTS_SUBUNSUB = "C19";
			public static readonly string ALERTS_SUBUNSUB_RESPONSE = "C20";
			public static readonly string RECONNECT_RESPONSE = "C29";

			public static readonly string MISSED_DATA_SENT = "C31";

			public static readonly string AUTH_TOKEN = "C41";
			public static readonly string AUTH_TOKEN_RESPONSE = "C42";
		}

		/// <summary>
		/// Data ids run from D1 to D14 with no gaps, unlike the control ids.
		/// </summary>
		public static class Data
		{
			/// <see cref="Data.QuoteData"/>
			public static readonly string QUOTE = "D1";
			/// <see cref="Data.PriceData"/>
			public static readonly string PRICEDATA = "D2";
			/// <see cref="Data.TradeData"/>
			public static readonly string TRADE = "D3";
			/// <see cref="Data.OrderData"/>
			public static readonly string BOOKORDER = "D4";
			/// <see cref="Data.BookDeleteData"/>
			public static readonly string BOOKDELETE = "D5";
			/// <see cref="Data.PurgebookData"/>
			public static readonly string PURGEBOOK = "D6";
			/// <see cref="Data.MMQuoteData"/>
			public static readonly string MMQUOTE = "D7";
			/// <see cref="Data.IntervalData"/>
			public static readonly string INTERVAL = "D8";
			/// <see cref="Data.HousePositionData"/>
			public static readonly string NETHOUSEPOSITION = "D9";
			///	<see cref="Data.SymbolInfo"/>
			public static readonly string SYMBOLINFO = "D10";
			/// <see cref="Data.SymbolStatusData"/>
			public static readonly string SYMBOLSTATUS = "D11";
			/// <see cref="Data.DerivativeInfoData"/>
			public static readonly string DERIVATIVEINFO = "D12";
			/// <see cref="Data.LastSaleData"/>
			public static readonly string LASTSALE = "D13";
			/// <see cref="Data.OrderExecutedData"/>
			public static readonly string ORDEREXECUTED = "D14";
		}
	}
}
