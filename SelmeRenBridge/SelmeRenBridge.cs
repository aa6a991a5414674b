/*
 * Wraps a market-data streaming client so callers can subscribe to symbols and receive quote and
 * price updates through their own callbacks. Login only stores the endpoint, credentials and
 * callbacks; the connection is opened lazily by ProcessSubscriptions, which the caller polls to
 * send pending subscribe and unsubscribe requests in batches. Three symbol lists, shared under one
 * lock, track the wanted set and the pending changes. Any stream failure calls ShutDown, and the
 * next ProcessSubscriptions reconnects and queues every wanted symbol again; KeepAlive detects
 * dead sessions between batches.
 */
using System;
using System.Net;
using System.Linq;
using System.Collections.Generic;

namespace SelmeRenBridge
{
	public class QuoteResponse
	{
		public string symbol;
		public long timestamp;
		public double bid, bidsize;
		public double ask, asksize;
	}

	public class PriceDataResponse
	{
		public string symbol;
		public double open, high, low, last, lastPre, lastPost, change;
		public double pctchange, prevclose;
		public double volume, tradesize;
		public long tradetime;
	}

	public delegate void QuoteCallback(QuoteResponse response);
	public delegate void PriceDataCallback(PriceDataResponse response);
	public delegate void ErrorCallback(string error);

	public class SelmeRenStreamer
	{
		/// <summary>
		/// Every subscribe and unsubscribe request asks for both level-one quotes and price data,
		/// so HandleMessage receives both message kinds.
		/// </summary>
		static SelmeRen.Streamer.Message.Control.MarketdataType[] DATATYPES = new SelmeRen.Streamer.Message.Control.MarketdataType[2] { SelmeRen.Streamer.Message.Control.MarketdataType.Quote_L1, SelmeRen.Streamer.Message.Control.MarketdataType.PriceData };

		public const double INVALID_DATA = 2.2250738585072014E-308;  //double.Epsilon cannot be compared to with .Any() or .Contains()
		/// <summary>
		/// Upper bound on symbols sent in one Subscribe or Unsubscribe call.
		/// </summary>
		public const int MAX_REQUESTS = 20;

		SelmeRen.Streamer.Client.MarketdataStream stream;
		QuoteCallback quoteCallback;
		PriceDataCallback priceDataCallback;
		ErrorCallback errorCallback;
		bool connected = false;
		bool exiting = false;
		bool processingSubscriptions = false;
		string uri;
		SelmeRen.Streamer.Client.Auth.SidCredentials credentials;
		int exceptionCount = 0;
		int errorCount = 0;
		int streamConnectCount = 0;
		/// <summary>
		/// Available level-one symbol count read right after connecting, reported negated when a
		/// later subscribe finds no room left.
		/// </summary>
		int symbolLimit = 0;

		object lockLists = new object();
		/// <summary>
		/// Every symbol currently wanted; Connect copies it back into subscribeSymbols so a
		/// reconnect restores the whole set.
		/// </summary>
		List<string> allSymbols = new List<string>();
		List<string> subscribeSymbols = new List<string>();
		List<string> unsubscribeSymbols = new List<string>();

		public bool Connected { get { return connected; } }
		public int ExceptionCount { get { return exceptionCount; } }
		public int ErrorCount { get { return errorCount; } }
		public int StreamConnectCount { get { return streamConnectCount; } }

		/// <summary>
		/// Always returns true; the credentials are not checked until Connect opens the stream.
		/// </summary>
		public bool Login(string url, string sid, QuoteCallback qc, PriceDataCallback pdc, ErrorCallback ec)
		{
			// Adds TLS 1.2 to the process-wide protocol set without removing the ones already
			// enabled.
			ServicePointManager.SecurityProtocol = ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12;

			uri = @"https://" + url + @"/cache/stream/v1";

			quoteCallback = qc;
			priceDataCallback = pdc;
			errorCallback = ec;

            credentials = new SelmeRen.Streamer.Client.Auth.SidCredentials(sid);

			return true;
		}

		/// <summary>
		/// Returns 200 on success, or an HTTP-style status taken from the exception text; callers
		/// treat anything but 200 as failure.
		/// </summary>
		int Connect()
		{
			if (exiting)
				return 424;
			
			try
			{
                SelmeRen.Streamer.Client.StreamConfig config = new SelmeRen.Streamer.Client.StreamConfig();
				stream = SelmeRen.Streamer.Client.StreamerAPI.Create(config);

				stream.OnMessage = new SelmeRen.Streamer.Client.OnMessage(HandleMessage);
				stream.OnError = new SelmeRen.Streamer.Client.OnError(HandleError);
				stream.Open(uri, credentials);

				connected = true;
				streamConnectCount++;

                var stats = stream.GetSessionStats();
                symbolLimit = stats.NumberOfAvailableSymbolsL1;

				// A fresh session has no subscriptions, so the pending list is replaced with every
				// wanted symbol.
				lock (lockLists)
				{
					if (allSymbols.Count() > 0)
					{
						subscribeSymbols.Clear();
						subscribeSymbols.AddRange(allSymbols);
					}
				}
			}
			catch (Exception e)
			{
				connected = false;

                //Convert HTTP status code from message
                string[] codes = e.Message.Split(new char[] { ' ' });
                // Takes the first space-separated word starting with '4' that parses as an
                // integer, e.g. a message "status 401 Unauthorized" returns 401; with no such word
                // it falls back to 404.
                foreach (var code in codes)
                {
                    int status;
                    if (code.Length > 0 && code[0] == '4' && Int32.TryParse(code, out status))
					{
						return status;
					}
                }
                return 404;
			}

			return 200;
		}

		public void Logout()
		{
            //Disconnect Streamer session
			exiting = true;
            // Setting exiting first makes Connect, ProcessSubscriptions and KeepAlive refuse
            // further work.
            ShutDown();
		}

		void ShutDown()
		{
			if (connected)
			{
				connected = false;
				try
				{
					stream.Close();
				}
				catch (Exception) { }
			}

			// Pending unsubscribes are dropped because the closed session no longer holds any
			// subscriptions; allSymbols is kept for the reconnect.
			lock (lockLists)
			{
				//Clear list of symbols to unsubscribe
				unsubscribeSymbols.Clear();
			}
		}

		/// <summary>
		/// Keeps the lists consistent: a symbol is never pending both subscribe and unsubscribe,
		/// and adding one twice has no effect.
		/// </summary>
		public void Subscribe(string symbol)
		{
			lock (lockLists)
			{
				//Add symbol to list of those to subscribe
				if (subscribeSymbols.FindIndex(x => x == symbol) == -1)
				{
					subscribeSymbols.Add(symbol);
				}

				//Add symbol to list of all subscribed
				if (allSymbols.FindIndex(x => x == symbol) == -1)
				{
					allSymbols.Add(symbol);
				}

				//Remove symbol from list of those to unsubscribe
				int i = unsubscribeSymbols.FindIndex(x => x == symbol);
				if (i != -1)
				{
					unsubscribeSymbols.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// A symbol not yet sent is simply removed from subscribeSymbols, but it is still queued
		/// for unsubscribe.
		/// </summary>
		public void Unsubscribe(string symbol)
		{
			lock (lockLists)
			{
				//Add symbol to list of those to unsubscribe
				if (unsubscribeSymbols.FindIndex(x => x == symbol) == -1)
				{
					unsubscribeSymbols.Add(symbol);
				}

				//Remove symbol from list of those to subscribe
				int i = subscribeSymbols.FindIndex(x => x == symbol);
				if (i != -1)
				{
					subscribeSymbols.RemoveAt(i);
				}

				//Remove symbol from list of all subscribed
				i = allSymbols.FindIndex(x => x == symbol);
				if (i != -1)
				{
					allSymbols.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Sends at most one batch of each kind per call, so the caller must keep calling until the
		/// pending lists drain; returns 200, a connect status, 404 after a stream failure, or a
		/// negative symbol limit.
		/// </summary>
		public int ProcessSubscriptions()
		{
			if (exiting || processingSubscriptions)
				return 423;

            processingSubscriptions = true; //Don't process two batches at a time
            
			if (!connected)
			{
				int r = Connect();
                if (r != 200)
                {
                    processingSubscriptions = false;
                    return r;
                }
			}

			int rt = 200;
			if (unsubscribeSymbols.Count > 0)
			{
				string[] symbols;
				lock (lockLists)
				{
					// With 45 pending symbols, successive calls send 20, 20 and then 5.
					int getn = Math.Min(unsubscribeSymbols.Count, MAX_REQUESTS);
					symbols = unsubscribeSymbols.GetRange(0, getn).ToArray();
					unsubscribeSymbols.RemoveRange(0, getn);
				}
				
				if (symbols.Length > 0)
				{
					try
					{
						stream.Unsubscribe(symbols, DATATYPES);
					}
					catch (Exception)
					{
						exceptionCount++;
						ShutDown();
						rt = 404;
					}
				}
			}
			
			if (subscribeSymbols.Count > 0)
			{
                //Determine number of symbols available for subscription
                int availLimit;
                try
				{
                    var stats = stream.GetSessionStats();
                    availLimit = stats.NumberOfAvailableSymbolsL1;
                    // The session has no room, so everything pending is discarded and the caller
                    // gets the negated limit, e.g. -50 for a limit of 50.
                    if (availLimit == 0)
					{
                        //Report number of symbols possible for configured session
                        rt = symbolLimit * -1;

                        lock (lockLists)
						{
							subscribeSymbols.Clear();
						}
					}
				}
				catch (Exception)
                {
                    availLimit = 0;
					exceptionCount++;
					ShutDown();
					rt = 404;
				}
                if (availLimit > 0)
				{
					string[] symbols;
					lock (lockLists)
					{
						// The batch is bounded by room, the request cap and what is pending: room
						// 7 with 30 pending sends 7 and leaves 23.
						int getn = Math.Min(availLimit, MAX_REQUESTS);
                        getn = Math.Min(subscribeSymbols.Count, getn);
						symbols = subscribeSymbols.GetRange(0, getn).ToArray();
						subscribeSymbols.RemoveRange(0, getn);
					}
					
					if (symbols.Length > 0)
					{
						try
						{
							stream.Subscribe(symbols, DATATYPES);
						}
						catch (Exception)
						{
							exceptionCount++;
							ShutDown();
							rt = 404;
						}
					}
				}
			}
            // Reached on every path after the flag is set except an early connect failure, which
            // clears the flag itself.
            processingSubscriptions = false;
			return rt;
		}

		/// <summary>
		/// The stats call works only as a liveness probe; its value is discarded.
		/// </summary>
		public void KeepAlive()
		{
			if (exiting)
				return;

			try
			{
				var stats = stream.GetSessionStats();
                int l = stats.NumberOfAvailableSymbolsL1;
			}
			catch(Exception)
			{
				errorCount++;
				ShutDown();
			}
		}

		/// <summary>
		/// Maps stream messages to response objects, using INVALID_DATA for missing prices and -1
		/// for a missing quote timestamp; any exception while mapping is swallowed.
		/// </summary>
		void HandleMessage(SelmeRen.Streamer.Message.Marketdata.MarketdataMessage msg)
		{
			if (!connected)
				return;
			
			try
			{
				if (msg is SelmeRen.Streamer.Message.Marketdata.Quote)
				{
					SelmeRen.Streamer.Message.Marketdata.Quote quote = (msg as SelmeRen.Streamer.Message.Marketdata.Quote);
					
					if (quote.Symbol != null)
					{
						var response = new QuoteResponse();
						response.symbol = quote.Symbol;
						response.timestamp = quote.Timestamp != null ? (long)quote.Timestamp : -1;
						response.bid = quote.BidPrice != null ? (double)quote.BidPrice : INVALID_DATA;
						response.bidsize = quote.BidSize != null ? (double)quote.BidSize : 0;
						response.ask = quote.AskPrice != null ? (double)quote.AskPrice : INVALID_DATA;
						response.asksize = quote.AskSize != null ? (double)quote.AskSize : 0;

						// Checked again because an error handler may have shut the stream down
						// while the message was being converted.
						if (connected)
							quoteCallback(response);
					}
				}

				else if (msg is SelmeRen.Streamer.Message.Marketdata.PriceData)
				{
					SelmeRen.Streamer.Message.Marketdata.PriceData pd = (msg as SelmeRen.Streamer.Message.Marketdata.PriceData);

					if (pd.Symbol != null)
					{
						var response = new PriceDataResponse();
						response.symbol = pd.Symbol;
						response.open = pd.Open != null ? (double)pd.Open : INVALID_DATA;
						response.high = pd.High != null ? (double)pd.High : INVALID_DATA;
						response.low = pd.Low != null ? (double)pd.Low : INVALID_DATA;
						response.change = pd.Change != null ? (double)pd.Change : INVALID_DATA;
						response.pctchange = pd.PercentageChange != null ? (double)pd.PercentageChange : INVALID_DATA;
						response.prevclose = pd.PreviousClose != null ? (double)pd.PreviousClose : INVALID_DATA;
						response.volume = pd.AccumulatedVolume != null ? (double)pd.AccumulatedVolume : INVALID_DATA;
						// Picks the session whose trade time matches the message timestamp:
						// pre-market first, then post-market, then the regular last trade;
						// extended-hours trades report a trade size of 1.0.
						if (pd.PreMarketTradeTime != null && pd.PreMarketTradeTime == pd.Timestamp)
						{
							response.lastPre = pd.PreMarketLast != null ? (double)pd.PreMarketLast : INVALID_DATA;
							response.last = response.lastPost = INVALID_DATA;
							response.tradesize = 1.0;
							response.tradetime = (long)pd.PreMarketTradeTime;
						}
						else if (pd.PostMarketLastTradeTime != null && pd.PostMarketLastTradeTime == pd.Timestamp)
						{
							response.lastPost = pd.PostMarketLast != null ? (double)pd.PostMarketLast : INVALID_DATA;
							response.last = response.lastPre = INVALID_DATA;
							response.tradesize = 1.0;
							response.tradetime = (long)pd.PostMarketLastTradeTime;
						}
						else if (pd.LastTradeTime != null)
						{
							response.last = pd.Last != null ? (double)pd.Last : INVALID_DATA;
							response.lastPre = response.lastPost = INVALID_DATA;
							response.tradesize = pd.LastTradeSize != null ? (double)pd.LastTradeSize : 0;
							response.tradetime = (long)pd.LastTradeTime;
						}
						else
						{
							// No trade time is known, so tradesize and tradetime stay at their
							// defaults of zero.
							response.last = response.lastPre = response.lastPost = INVALID_DATA;
						}

						if (connected)
							priceDataCallback(response);
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Stream errors count separately from request exceptions and force a reconnect on the next
		/// ProcessSubscriptions call.
		/// </summary>
		void HandleError(Exception e)
		{
			errorCount++;
			errorCallback(e.Message);
			ShutDown();
		}
	}
}
