/*
 * Turns streamer control messages and market-data messages into single-line strings a person can
 * read. Each formatter class has a static Fmt that starts a new StringBuilder, appends a label or
 * short tag and then the message's fields in a fixed order, and returns the text. The formatters
 * share no state; they only reuse the extension methods in MessageStringBuilder. Those methods
 * return the builder they were given so calls can be chained, and each one appends nothing when
 * handed a null value. Control messages print as labelled key=value pairs, and market data prints
 * as a tag followed by positional values joined with ", ".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SelmeRen.Streamer.Message {

  /// <summary>
  /// Extension helpers that formatters chain between ordinary Append calls. Each one writes into
  /// the builder it receives and returns that same builder rather than creating a new one.
  /// </summary>
  internal static class MessageStringBuilder {
    
    /// <summary>
    /// Puts comma-space between positional market-data columns. This differs from the bare "," that
    /// StringList and Entitlements put between list items.
    /// </summary>
    public static StringBuilder Sep(this StringBuilder self) { return self.Append(", "); }
    
    /// <summary>
    /// Tries the "UTC" id first and uses "America/Los_Angeles" only when that lookup throws.
    /// </summary>
    private static TimeZoneInfo GetTimeZoneInfo() {
      try {
        return TimeZoneInfo.FindSystemTimeZoneById("UTC");
      } catch (Exception) {
        return TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles");
      }
    }

    /// <summary>
    /// Evaluated once, the first time the class is used, and every Date call shares the result. If
    /// both lookups throw, the type initializer fails, and every member of this class, Sep
    /// included, then throws TypeInitializationException.
    /// </summary>
    private static TimeZoneInfo TZ = GetTimeZoneInfo();

    /// <summary>
    /// Renders an epoch-milliseconds value as wall-clock time in TZ. The text carries no offset
    /// suffix, so a reader has to know which zone was chosen.
    /// </summary>
    public static StringBuilder Date(this StringBuilder self, Nullable<Int64> timestamp) {
      // A null timestamp writes nothing, but callers still emit the Sep calls around it. The
      // column therefore stays and appears empty: a Quote with no Timestamp starts "Q, , X".
      if (timestamp == null) { return self; }
      // The cast cannot fail because null has already returned. The millisecond count becomes a
      // DateTime through UnixTimestamp.FromUnixTimeMillis before being shifted into TZ.
      DateTime value = SelmeRen.Streamer.Client.UnixTimestamp.FromUnixTimeMillis((Int64)timestamp);
      // TimeZoneInfo.ConvertTime takes the source zone from the DateTime's Kind, with Unspecified
      // treated as local. The Kind returned by FromUnixTimeMillis therefore decides which offset
      // is applied.
      value = TimeZoneInfo.ConvertTime(value, TZ);
      // Uses a 24-hour clock, a literal T and millisecond precision, so 9:05:03.007 prints its
      // time part as T09:05:03.007.
      return self.Append(value.ToString("yyyy-MM-dd'T'HH:mm:ss.fff"));
    }

    /// <summary>
    /// Writes begin, then the items joined by "," with no space, then end. For example, ["A","B"]
    /// with "[" and "]" gives "[A,B]", and an empty list gives "[]". A null list writes nothing,
    /// not even the brackets, so the caller's label runs straight into the next label.
    /// </summary>
    public static StringBuilder StringList(this StringBuilder s, String begin, List<String> v, String end) {
      if (v == null) { return s; }      
      s.Append(begin);
      // For an empty list, last is -1, the loop never runs, and only begin and end are written.
      // With one item, last is 0 and no comma is written.
      var last = v.Count - 1;
      for (var i=0; i < v.Count; i++) {
        s.Append(v[i]);
        // Commas go only between items, so the final item is never followed by one.
        if (i != last) {
          s.Append(",");
        }
      }
      s.Append(end);
      return s;
    }

    /// <summary>
    /// Writes one entitlement as "&lt;Symbol,Marketdatatype&gt; =&gt; Entitlement". For example,
    /// symbol X with type L1 and entitlement value E gives "&lt;X,L1&gt; =&gt; E". A null
    /// entitlement writes nothing.
    /// </summary>
    public static StringBuilder Entitlement(this StringBuilder s, SelmeRen.Streamer.Message.Control.StreamEntitlement v) {
      if (v == null) { return s; }
      s.Append("<")
          .Append(v.Symbol)
          .Append(",")
          .Append(v.Marketdatatype)
          .Append(">")
          .Append(" => ")
          .Append(v.Entitlement)
      ;
      return s;
    }
    
    /// <summary>
    /// Follows the same layout rules as StringList: a null list writes nothing, an empty list gives
    /// begin plus end, and "," appears only between items. Each item is rendered through
    /// Entitlement, so a null element still gets its comma: [e1, null, e2] prints as "[&lt;..&gt;
    /// =&gt; ..,,&lt;..&gt; =&gt; ..]".
    /// </summary>
    public static StringBuilder Entitlements(this StringBuilder s, String begin, List<SelmeRen.Streamer.Message.Control.StreamEntitlement> v, String end) {
      if (v == null) { return s; }
      s.Append(begin);
      var last = v.Count - 1;
      for (var i=0; i < v.Count; i++) {
        // Called as a plain static method, which is the same as s.Entitlement(v[i]). The returned
        // builder is s itself, so ignoring it loses nothing.
        Entitlement(s, v[i]);
        if (i != last) {
          s.Append(",");
        }
      }
      s.Append(end);
      return s;
    }

    /// <summary>
    /// Writes Code, one space, then Reason; the response formatters use it for their shared
    /// code/reason part. A null message writes nothing, leaving a label such as "SUBSCRIBED: "
    /// followed straight by whatever comes next.
    /// </summary>
    public static StringBuilder Response(this StringBuilder s, SelmeRen.Streamer.Message.Control.ResponseMessage v) {
      if (v == null) { return s; }
      return s.Append(v.Code)
          .Append(" ")
          .Append(v.Reason)
      ;
    }
    
  }

  
    /// <summary>
    /// Formats a subscribe request as labelled key=value pairs. Symbols and Types go through
    /// String.Join instead of StringList, so StringList's rule of skipping null lists does not
    /// apply to them. The request d itself is dereferenced at once, as in every Fmt here, so it
    /// must not be null.
    /// </summary>
    internal static class SubscribeRequestFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.SubscribeRequest d) {
  return new StringBuilder()
      .Append("class: SubscribeRequest")
      .Append(" actionType=")
      .Append(d.Action)
      .Append(" symbols=[")
      .Append(String.Join(",", d.Symbols))
      .Append("]")
      .Append(" types=[")
      .Append(String.Join(",", d.Types))
      .Append("]")
      .Append(" skipHeavyInitialLoad=")
      .Append(d.SkipHeavyInitialLoad)
      .Append(" mimetype=")
      .Append(d.Mimetype)
      .Append(" intervalPeriod=")
      .Append(d.IntervalPeriod)
  .ToString();
      }
    }


    /// <summary>
    /// Writes action, exchange and mimetype as labelled pairs after the class label.
    /// </summary>
    internal static class ExchangeSubscribeRequestFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.ExchangeSubscribeRequest d) {
  return new StringBuilder()
      .Append("class: ExchangeSubscribeRequest")
      .Append(" actionType=")
      .Append(d.Action)
      .Append(" exchange=")
      .Append(d.Exchange)
      .Append(" mimetype=")
      .Append(d.Mimetype)
  .ToString();
      }
    }


    /// <summary>
    /// NewsFilters goes through a single StringBuilder.Append call, so the output shows that
    /// value's own string form rather than a list of items.
    /// </summary>
    internal static class NewsSubscribeRequestFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.NewsSubscribeRequest d) {
  return new StringBuilder()
      .Append("class: NewsSubscribeRequest")
      .Append(" NewsFilters=")
      .Append(d.NewsFilters)
      .Append(" skipHeavyInitialLoad=")
      .Append(d.SkipHeavyInitialLoad)
  .ToString();
      }
    }


    /// <summary>
    /// Writes only the class label; none of the stats message's fields appear in the output.
    /// </summary>
    internal static class StatsMessageFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.StatsMessage d) {
  return new StringBuilder()
      .Append("class: StatsMessage")
  .ToString();
      }
    }


    /// <summary>
    /// Writes operation and mimetype as labelled pairs after the class label.
    /// </summary>
    internal static class AlertSubscribeRequestFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.AlertSubscribeRequest d) {
  return new StringBuilder()
      .Append("class: AlertSubscribeRequest")
      .Append(" operation=")
      .Append(d.Operation)
      .Append(" mimetype=")
      .Append(d.Mimetype)
  .ToString();
      }
    }


    /// <summary>
    /// Suppose Subscribed holds one entitlement and both symbol lists are empty. The line then
    /// reads "SUBSCRIBED: code reason entitlements=[&lt;X,L1&gt; =&gt; E] invalid=[] rejected=[]".
    /// A null list drops its brackets but keeps its label.
    /// </summary>
    internal static class SubscribeResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.SubscribeResponse d) {
  return new StringBuilder()
      .Append("SUBSCRIBED: ")
      .Response(d)
      .Append(" entitlements=")
      .Entitlements("[", d.Subscribed , "]")
      .Append(" invalid=")
      .StringList("[", d.InvalidSymbols , "]")
      .Append(" rejected=")
      .StringList("[", d.RejectedSymbols , "]")
  .ToString();
      }
    }


    /// <summary>
    /// Previous subscriptions are listed item by item through Entitlements. ExchangeEntitlements is
    /// appended whole, so it shows that value's own string form. Labels in this formatter use ": "
    /// instead of "=".
    /// </summary>
    internal static class ReconnectResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.ReconnectResponse response) {
  return new StringBuilder()
      .Append("class: ReconnectResponse")
      .Append(" code: ")
      .Append(response.Code)
      .Append(" reason: ")
      .Append(response.Reason)
      .Append(" serverIntance: ")
      .Append(response.ServerInstance)
      .Append(" maxEntitlementsPerSubscriptions: ")
      .Append(response.MaxEntitlementsPerSubscription)
      .Append(" previuosSubscriptions: ")
      .Entitlements("[", response.Entitlements, "]")
      .Append(" previuosExchangeSubscriptions: ")
      .Append(response.ExchangeEntitlements)
  .ToString();
      }
    }


    /// <summary>
    /// Writes the fixed prefix and then the code and reason from Response; nothing else from the
    /// message is printed.
    /// </summary>
    internal static class ExchangeSubscribeResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.ExchangeSubscribeResponse d) {
  return new StringBuilder()
      .Append("SUBSCRIBED EXCHANGE: ")
      .Response(d)
  .ToString();
      }
    }


    /// <summary>
    /// Same shape as the exchange formatter above, with a different prefix: prefix, then code and
    /// reason.
    /// </summary>
    internal static class NewsSubscribeResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.NewsSubscribeResponse d) {
  return new StringBuilder()
      .Append("SUBSCRIBED NEWS: ")
      .Response(d)
  .ToString();
      }
    }


    /// <summary>
    /// Prefix followed by code and reason only, through Response.
    /// </summary>
    internal static class ExchangeUnsubscribeResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.ExchangeUnsubscribeResponse d) {
  return new StringBuilder()
      .Append("UNSUBSCRIBED EXCHANGE: ")
      .Response(d)
  .ToString();
      }
    }


    /// <summary>
    /// The Unsubscribed list goes through Entitlements. If that list is null, "unsubscribed=" is
    /// left with nothing after it.
    /// </summary>
    internal static class UnsubscribeResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.UnsubscribeResponse d) {
  return new StringBuilder()
      .Append("UNSUBSCRIBED: ")
      .Response(d)
      .Append(" unsubscribed=")
      .Entitlements("[", d.Unsubscribed , "]")
  .ToString();
      }
    }


    /// <summary>
    /// The code and reason come first, then seven counters in a fixed order, each preceded by ", "
    /// and its label.
    /// </summary>
    internal static class StatsResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.StatsResponse d) {
  return new StringBuilder()
      .Append("STATS: ")
      .Response(d)
      .Append(", number of available l1 symbols=")
      .Append(d.NumberOfAvailableSymbolsL1)
      .Append(", number of available l2 symbols=")
      .Append(d.NumberOfAvailableSymbolsL2)
      .Append(", number of available connections=")
      .Append(d.NumberOfAvailableConnections)
      .Append(", number of subscribed l1 symbols=")
      .Append(d.NumberOfSubscribedSymbolsL1)
      .Append(", number of subscribed l2 symbols=")
      .Append(d.NumberOfSubscribedSymbolsL2)
      .Append(", number of open connections=")
      .Append(d.NumberOfOpenedConnections)
      .Append(", number of subscribed exchanges=")
      .Append(d.NumberOfSubscribedExchanges)
  .ToString();
      }
    }


    /// <summary>
    /// Code, reason and operation are appended directly rather than through Response, so a missing
    /// value leaves only its label.
    /// </summary>
    internal static class AlertSubUnsubResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.AlertSubUnsubResponse d) {
  return new StringBuilder()
      .Append("ALERT:")
      .Append(" code=")
      .Append(d.Code)
      .Append(" reason=")
      .Append(d.Reason)
      .Append(" operation=")
      .Append(d.Operation)
  .ToString();
      }
    }


    /// <summary>
    /// Writes code and reason as labelled pairs without using Response.
    /// </summary>
    internal static class AuthTokenResponseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.AuthTokenResponse d) {
  return new StringBuilder()
      .Append("AUTH TOKEN:")
      .Append(" code=")
      .Append(d.Code)
      .Append(" reason=")
      .Append(d.Reason)
  .ToString();
      }
    }


    /// <summary>
    /// The prefix already ends with a space and the next label starts with one, so the output has
    /// two spaces after the colon.
    /// </summary>
    internal static class ConnectionCloseFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.ConnectionClose d) {
  return new StringBuilder()
      .Append("CONNECTION_CLOSE: ")
      .Append(" code=")
      .Append(d.Code)
      .Append(" reason=")
      .Append(d.Reason)
  .ToString();
      }
    }


    /// <summary>
    /// Writes the sequence value as a labelled pair.
    /// </summary>
    internal static class FlowMessageFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.FlowMessage d) {
  return new StringBuilder()
      .Append("class: FlowMessage")
      .Append(" sequence=")
      .Append(d.Sequence)
  .ToString();
      }
    }


    /// <summary>
    /// The timestamp goes through Date, so it prints converted to TZ. When the timestamp is null,
    /// the line ends with the label's trailing space.
    /// </summary>
    internal static class HeartbeatFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.Heartbeat d) {
  return new StringBuilder()
      .Append("class: Heartbeat ")
      .Date(d.Timestamp)
  .ToString();
      }
    }


    /// <summary>
    /// Four labelled values follow the class label, each written by its own Append call.
    /// </summary>
    internal static class SlowConnectionFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.SlowConnection d) {
  return new StringBuilder()
      .Append("class: SlowConnection")
      .Append(" timesExceeded=")
      .Append(d.TimesExceeded)
      .Append(" maxExceeded=")
      .Append(d.MaxExceed)
      .Append(" currentDelta=")
      .Append(d.CurrentDelta)
      .Append(" sendingRate=")
      .Append(d.SendingRate)
  .ToString();
      }
    }


    /// <summary>
    /// Timestamp is appended directly rather than through Date, so it prints as stored, with no
    /// conversion to TZ and no date formatting.
    /// </summary>
    internal static class InitialDataSentFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.InitialDataSent d) {
  return new StringBuilder()
      .Append("class: InitialDataSent")
      .Append(" timestamp=")
      .Append(d.Timestamp)
      .Append(" requestId=")
      .Append(d.RequestId)
  .ToString();
      }
    }


    /// <summary>
    /// As with InitialDataSent, Timestamp is written directly rather than through Date.
    /// </summary>
    internal static class ResubscribeMessageFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.ResubscribeMessage d) {
  return new StringBuilder()
      .Append("class: ResubscribeMessage")
      .Append(" timestamp=")
      .Append(d.Timestamp)
  .ToString();
      }
    }


    /// <summary>
    /// Same layout as InitialDataSent: a raw timestamp followed by requestId.
    /// </summary>
    internal static class MissedDataSentFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Control.MissedDataSent d) {
  return new StringBuilder()
      .Append("class: MissedDataSent")
      .Append(" timestamp=")
      .Append(d.Timestamp)
      .Append(" requestId=")
      .Append(d.RequestId)
  .ToString();
      }
    }


    /// <summary>
    /// The columns are tag "Q", timestamp, symbol, locate code, indicator and size unit, then the
    /// four bid fields and the four ask fields. Every column, even an empty one, keeps its ", "
    /// separators. That keeps positions stable for anything that splits the line, but inserting a
    /// field shifts every later column.
    /// </summary>
    internal static class QuoteFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.Quote d) {
  return new StringBuilder()
      .Append("Q")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Indicator)
      .Sep()
      .Append(d.SharesPerSizeUnit)
      .Sep()
      .Append(d.BidPrice)
      .Sep()
      .Append(d.BidSize)
      .Sep()
      .Append(d.BidExcode)
      .Sep()
      .Append(d.BidCondition)
      .Sep()
      .Append(d.AskPrice)
      .Sep()
      .Append(d.AskSize)
      .Sep()
      .Append(d.AskExcode)
      .Sep()
      .Append(d.AskCondition)
  .ToString();
      }
    }


    /// <summary>
    /// Four time columns go through Date: Timestamp, LastTradeTime, PreMarketTradeTime and
    /// PostMarketLastTradeTime. All other columns are appended as they are, and the line ends with
    /// the trade exchange code and CurrencyID.
    /// </summary>
    internal static class PriceDataFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.PriceData d) {
  return new StringBuilder()
      .Append("P")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Last)
      .Sep()
      .Append(d.LastTradeSize)
      .Sep()
      .Append(d.Change)
      .Sep()
      .Append(d.PercentageChange)
      .Sep()
      .Append(d.Tick)
      .Sep()
      .Append(d.TradeCount)
      .Sep()
      .Append(d.Close)
      .Sep()
      .Append(d.PreviousClose)
      .Sep()
      .Append(d.Open)
      .Sep()
      .Append(d.High)
      .Sep()
      .Append(d.IsAnnualHigh)
      .Sep()
      .Append(d.Low)
      .Sep()
      .Append(d.IsAnnualLow)
      .Sep()
      .Date(d.LastTradeTime)
      .Sep()
      .Append(d.AccumulatedPrice)
      .Sep()
      .Append(d.AccumulatedVolume)
      .Sep()
      .Append(d.AccumulatedTradeValue)
      .Sep()
      .Append(d.Twap)
      .Sep()
      .Append(d.Vwap)
      .Sep()
      .Append(d.VwapVolume)
      .Sep()
      .Date(d.PreMarketTradeTime)
      .Sep()
      .Append(d.PreMarketLast)
      .Sep()
      .Append(d.PreMarketVolume)
      .Sep()
      .Append(d.PreMarketChange)
      .Sep()
      .Append(d.PreMarketPercentChange)
      .Sep()
      .Date(d.PostMarketLastTradeTime)
      .Sep()
      .Append(d.PostMarketLast)
      .Sep()
      .Append(d.PostMarketVolume)
      .Sep()
      .Append(d.PostMarketChange)
      .Sep()
      .Append(d.PostMarketPercentChange)
      .Sep()
      .Append(d.LastTradeExcode)
      .Sep()
      .Append(d.CurrencyID)
  .ToString();
      }
    }


    /// <summary>
    /// A short subset of the price columns under tag "LS", with the exchange code last.
    /// </summary>
    internal static class LastSaleFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.LastSale d) {
  return new StringBuilder()
      .Append("LS")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Last)
      .Sep()
      .Append(d.Change)
      .Sep()
      .Append(d.PercentageChange)
      .Sep()
      .Append(d.AccumulatedVolume)
      .Sep()
      .Append(d.Tick)
      .Sep()
      .Append(d.LastTradeExcode)
  .ToString();
      }
    }


    /// <summary>
    /// OrderExecutions is appended whole as the last column, so it shows that value's own string
    /// form rather than a list of items.
    /// </summary>
    internal static class TradeFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.Trade d) {
  return new StringBuilder()
      .Append("T")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Excode)
      .Sep()
      .Append(d.SequenceNumber)
      .Sep()
      .Append(d.MatchId)
      .Sep()
      .Append(d.Price)
      .Sep()
      .Append(d.Size)
      .Sep()
      .Append(d.Tick)
      .Sep()
      .Append(d.Indicator)
      .Sep()
      .Append(d.RangeIndicator)
      .Sep()
      .Append(d.SellerId)
      .Sep()
      .Append(d.BuyerId)
      .Sep()
      .Append(d.AccumulatedVolume)
      .Sep()
      .Append(d.Vwap)
      .Sep()
      .Append(d.OrderExecutions)
  .ToString();
      }
    }


    /// <summary>
    /// Four columns go through Date: Timestamp, LastTime, OpenTime and StartTime. PeriodMs, in the
    /// last column, is appended raw.
    /// </summary>
    internal static class IntervalFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.Interval d) {
  return new StringBuilder()
      .Append("I")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Last)
      .Sep()
      .Date(d.LastTime)
      .Sep()
      .Append(d.Open)
      .Sep()
      .Date(d.OpenTime)
      .Sep()
      .Append(d.High)
      .Sep()
      .Append(d.Low)
      .Sep()
      .Date(d.StartTime)
      .Sep()
      .Append(d.TradeValue)
      .Sep()
      .Append(d.Volume)
      .Sep()
      .Append(d.Vwap)
      .Sep()
      .Append(d.PeriodMs)
  .ToString();
      }
    }


    /// <summary>
    /// Buy columns come before sell columns, and each side uses the same order: value, volume,
    /// block transactions, transactions, block value, block volume.
    /// </summary>
    internal static class NethousePositionFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.NethousePosition d) {
  return new StringBuilder()
      .Append("NHP")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.MarketMakerId)
      .Sep()
      .Append(d.BuyValue)
      .Sep()
      .Append(d.BuyVolume)
      .Sep()
      .Append(d.BuyBlockTransactions)
      .Sep()
      .Append(d.BuyTransactions)
      .Sep()
      .Append(d.BuyBlockValue)
      .Sep()
      .Append(d.BuyBlockVolume)
      .Sep()
      .Append(d.SellValue)
      .Sep()
      .Append(d.SellVolume)
      .Sep()
      .Append(d.SellBlockTransactions)
      .Sep()
      .Append(d.SellTransactions)
      .Sep()
      .Append(d.SellBlockValue)
      .Sep()
      .Append(d.SellBlockVolume)
  .ToString();
      }
    }


    /// <summary>
    /// Bid price, size and change come before the ask triple, followed by indicator, market maker
    /// and size unit.
    /// </summary>
    internal static class MMQuoteFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.MMQuote d) {
  return new StringBuilder()
      .Append("MMQ")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.BidPrice)
      .Sep()
      .Append(d.BidSize)
      .Sep()
      .Append(d.BidChange)
      .Sep()
      .Append(d.AskPrice)
      .Sep()
      .Append(d.AskSize)
      .Sep()
      .Append(d.AskChange)
      .Sep()
      .Append(d.Indicator)
      .Sep()
      .Append(d.MarketMakerId)
      .Sep()
      .Append(d.SharesPerSizeUnit)
  .ToString();
      }
    }


    /// <summary>
    /// LastUpdate goes through Date, the same as the leading Timestamp column.
    /// </summary>
    internal static class BookOrderFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.BookOrder d) {
  return new StringBuilder()
      .Append("BO")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Excode)
      .Sep()
      .Append(d.OrderId)
      .Sep()
      .Append(d.OrderReference)
      .Sep()
      .Append(d.MarketMakerId)
      .Sep()
      .Append(d.OrderSide)
      .Sep()
      .Date(d.LastUpdate)
      .Sep()
      .Append(d.Price)
      .Sep()
      .Append(d.Size)
      .Sep()
      .Append(d.IsDisplay)
      .Sep()
      .Append(d.OrderChangeType)
  .ToString();
      }
    }


    /// <summary>
    /// There is no timestamp column, so the symbol is the second field rather than the third.
    /// </summary>
    internal static class PurgeBookFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.PurgeBook d) {
  return new StringBuilder()
      .Append("PB")
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
  .ToString();
      }
    }


    /// <summary>
    /// Tag, timestamp, symbol, locate code, then the order reference being removed.
    /// </summary>
    internal static class BookDeleteFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.BookDelete d) {
  return new StringBuilder()
      .Append("BD")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.OrderReference)
  .ToString();
      }
    }


    /// <summary>
    /// There is no timestamp column, so the symbol directly follows the tag.
    /// </summary>
    internal static class SymbolInfoFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.SymbolInfo d) {
  return new StringBuilder()
      .Append("SI")
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.Excode)
      .Sep()
      .Append(d.InstrumentType)
      .Sep()
      .Append(d.CurrencyId)
      .Sep()
      .Append(d.HaltStatus)
      .Sep()
      .Append(d.HaltIndicator)
      .Sep()
      .Append(d.RegSHOStatus)
      .Sep()
      .Append(d.Pqe)
      .Sep()
      .Append(d.CaveatEmptor)
      .Sep()
      .Append(d.BoardLotsize)
  .ToString();
      }
    }


    /// <summary>
    /// There is no leading timestamp. EffectiveTime and OpeningTime both go through Date, and Note
    /// is the last column.
    /// </summary>
    internal static class SymbolStatusFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.SymbolStatus d) {
  return new StringBuilder()
      .Append("SS")
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.HaltStatus)
      .Sep()
      .Append(d.HaltIndicator)
      .Sep()
      .Append(d.RegSHOStatus)
      .Sep()
      .Append(d.ClosingCalculatedPrice)
      .Sep()
      .Date(d.EffectiveTime)
      .Sep()
      .Date(d.OpeningTime)
      .Sep()
      .Append(d.Note)
  .ToString();
      }
    }


    /// <summary>
    /// There is no timestamp column. Exiration is appended as is rather than through Date.
    /// </summary>
    internal static class DerivativeInfoFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.DerivativeInfo d) {
  return new StringBuilder()
      .Append("DI")
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.LocateCode)
      .Sep()
      .Append(d.RootSymbol)
      .Sep()
      .Append(d.Exiration)
      .Sep()
      .Append(d.OpenInterest)
      .Sep()
      .Append(d.Delivery)
      .Sep()
      .Append(d.ContractSize)
      .Sep()
      .Append(d.CallPutIndicator)
      .Sep()
      .Append(d.MinTickSize)
  .ToString();
      }
    }


    /// <summary>
    /// EffectiveTime goes through Date but sits in the fourth column rather than the usual second.
    /// </summary>
    internal static class LimitUpLimitDownFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.LimitUpLimitDown luld) {
  return new StringBuilder()
      .Append("LULD")
      .Sep()
      .Append(luld.Symbol)
      .Sep()
      .Append(luld.LocateCode)
      .Sep()
      .Date(luld.EffectiveTime)
      .Sep()
      .Append(luld.LowerLimit)
      .Sep()
      .Append(luld.UpperLimit)
      .Sep()
      .Append(luld.BidNotExecutable)
      .Sep()
      .Append(luld.AskNotExecutable)
  .ToString();
      }
    }


    /// <summary>
    /// LastCalculation fills the slot where the other market-data lines put their timestamp, and it
    /// goes through Date.
    /// </summary>
    internal static class IVGreeksFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.IVGreeks ivGreeks) {
  return new StringBuilder()
      .Append("IVG")
      .Sep()
      .Date(ivGreeks.LastCalculation)
      .Sep()
      .Append(ivGreeks.Symbol)
      .Sep()
      .Append(ivGreeks.LocateCode)
      .Sep()
      .Append(ivGreeks.Delta)
      .Sep()
      .Append(ivGreeks.Gamma)
      .Sep()
      .Append(ivGreeks.Vega)
      .Sep()
      .Append(ivGreeks.Rho)
      .Sep()
      .Append(ivGreeks.Theta)
      .Sep()
      .Append(ivGreeks.ImpliedVolatility)
      .Sep()
      .Append(ivGreeks.ImpliedVolatilityChange)
      .Sep()
      .Append(ivGreeks.BidImpliedVolatility)
      .Sep()
      .Append(ivGreeks.AskImpliedVolatility)
      .Sep()
      .Append(ivGreeks.Mark)
      .Sep()
      .Append(ivGreeks.IntrinsicValue)
      .Sep()
      .Append(ivGreeks.ExtrinsicValue)
      .Sep()
      .Append(ivGreeks.PreviousMark)
      .Sep()
      .Append(ivGreeks.MarkChange)
      .Sep()
      .Append(ivGreeks.MarkChangePercent)
  .ToString();
      }
    }


    /// <summary>
    /// Tag, timestamp, symbol and locate code, then the imbalance values in a fixed order.
    /// </summary>
    internal static class ImbalanceStatusFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.ImbalanceStatus imbalanceStatus) {
  return new StringBuilder()
      .Append("IS")
      .Sep()
      .Date(imbalanceStatus.Timestamp)
      .Sep()
      .Append(imbalanceStatus.Symbol)
      .Sep()
      .Append(imbalanceStatus.LocateCode)
      .Sep()
      .Append(imbalanceStatus.ImbalanceType)
      .Sep()
      .Append(imbalanceStatus.ReferencePrice)
      .Sep()
      .Append(imbalanceStatus.Size)
      .Sep()
      .Append(imbalanceStatus.Side)
      .Sep()
      .Append(imbalanceStatus.PairedVolume)
      .Sep()
      .Append(imbalanceStatus.NearIndicativePrice)
      .Sep()
      .Append(imbalanceStatus.FarIndicativePrice)
      .Sep()
      .Append(imbalanceStatus.PriceVariation)
  .ToString();
      }
    }


    /// <summary>
    /// Tag, timestamp, symbol and locate code, then instrument type, alert id and trigger value.
    /// </summary>
    internal static class AlertFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.Alert alert) {
  return new StringBuilder()
      .Append("A")
      .Sep()
      .Date(alert.Timestamp)
      .Sep()
      .Append(alert.Symbol)
      .Sep()
      .Append(alert.LocateCode)
      .Sep()
      .Append(alert.InstrumentType)
      .Sep()
      .Append(alert.AlertId)
      .Sep()
      .Append(alert.TriggerValue)
  .ToString();
      }
    }


    /// <summary>
    /// There is no LocateCode column, so Price directly follows Symbol, unlike most other
    /// market-data lines, where the third column is the locate code.
    /// </summary>
    internal static class OrderExecutedFormatter {
      public static String Fmt(SelmeRen.Streamer.Message.Marketdata.OrderExecuted d) {
  return new StringBuilder()
      .Append("OE")
      .Sep()
      .Date(d.Timestamp)
      .Sep()
      .Append(d.Symbol)
      .Sep()
      .Append(d.Price)
      .Sep()
      .Append(d.Size)
      .Sep()
      .Append(d.SequenceNumber)
      .Sep()
      .Append(d.MatchID)
      .Sep()
      .Append(d.DisplaySize)
      .Sep()
      .Append(d.MarketMakerID)
      .Sep()
      .Append(d.OrderID)
      .Sep()
      .Append(d.AggressorSide)
  .ToString();
      }
    }


  /// <summary>
  /// Holds a single shared formatter and has no other members.
  /// </summary>
  public class StreamMessage {
    /// <summary>
    /// Created once when StreamMessage's static fields are initialized. Being internal and
    /// readonly, it is reachable only from this assembly and keeps the same reference for the life
    /// of the process.
    /// </summary>
    internal static readonly MessageFormatter FMT = new MessageFormatter();
  }
}
