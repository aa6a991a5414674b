/*
 * Turns a stream message into display text. It looks up the message's exact runtime type in a
 * table of per-type delegates, and falls back to a placeholder naming the type when there is no
 * entry. Each delegate casts the object back to its registered type and calls that type's own
 * formatter class's static Fmt. The table is filled entirely in the constructor and not changed
 * afterward, so lookups see a fixed set of control and market-data types.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Message
{
    /// <summary>
    /// Internal to the assembly by default access. An instance is usable as soon as it is
    /// constructed, because the constructor registers every formatter.
    /// </summary>
    class MessageFormatter
    {
        /// <summary>
        /// Common signature for the table entries: it takes the message as a plain object and
        /// returns its text, so one dictionary can hold formatters for unrelated types.
        /// </summary>
        public delegate string Format(object msg);
        /// <summary>
        /// Keyed by exact Type. A subclass of a registered type gets no entry of its own and falls
        /// through to Unknown.
        /// </summary>
        private readonly Dictionary<Type, Format> formatters;

        public MessageFormatter()
        {
            // The table is created before any registration, so each indexer assignment below
            // writes into it. Assigning the same key twice would overwrite the earlier delegate
            // instead of throwing, as Add would.
            formatters = new Dictionary<Type, Format>();
            // The cast inside each delegate is safe only because the delegate is stored under the
            // same type it casts to; registering a delegate under a different key would throw
            // InvalidCastException when Fmt runs.
            formatters[typeof(SelmeRen.Streamer.Message.Control.SubscribeRequest)] = delegate(object o) {return SubscribeRequestFormatter.Fmt((SelmeRen.Streamer.Message.Control.SubscribeRequest)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.ExchangeSubscribeRequest)] = delegate(object o) {return ExchangeSubscribeRequestFormatter.Fmt((SelmeRen.Streamer.Message.Control.ExchangeSubscribeRequest)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.NewsSubscribeRequest)] = delegate(object o) {return NewsSubscribeRequestFormatter.Fmt((SelmeRen.Streamer.Message.Control.NewsSubscribeRequest)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.StatsMessage)] = delegate(object o) {return StatsMessageFormatter.Fmt((SelmeRen.Streamer.Message.Control.StatsMessage)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.AlertSubscribeRequest)] = delegate(object o) {return AlertSubscribeRequestFormatter.Fmt((SelmeRen.Streamer.Message.Control.AlertSubscribeRequest)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.SubscribeResponse)] = delegate(object o) {return SubscribeResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.SubscribeResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.ExchangeSubscribeResponse)] = delegate(object o) {return ExchangeSubscribeResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.ExchangeSubscribeResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.NewsSubscribeResponse)] = delegate(object o) {return NewsSubscribeResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.NewsSubscribeResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.ExchangeUnsubscribeResponse)] = delegate(object o) {return ExchangeUnsubscribeResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.ExchangeUnsubscribeResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.UnsubscribeResponse)] = delegate(object o) {return UnsubscribeResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.UnsubscribeResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.StatsResponse)] = delegate(object o) {return StatsResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.StatsResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.AlertSubUnsubResponse)] = delegate(object o) {return AlertSubUnsubResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.AlertSubUnsubResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.AuthTokenResponse)] = delegate(object o) {return AuthTokenResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.AuthTokenResponse)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.SlowConnection)] = delegate(object o) {return SlowConnectionFormatter.Fmt((SelmeRen.Streamer.Message.Control.SlowConnection)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.InitialDataSent)] = delegate(object o) {return InitialDataSentFormatter.Fmt((SelmeRen.Streamer.Message.Control.InitialDataSent)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.ResubscribeMessage)] = delegate(object o) {return ResubscribeMessageFormatter.Fmt((SelmeRen.Streamer.Message.Control.ResubscribeMessage)o);};
            // Market-data registrations start here and are interleaved with a few later control
            // types. Order has no effect, since each type has its own key.
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.Quote)] = delegate(object o) {return QuoteFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.Quote)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.PriceData)] = delegate(object o) {return PriceDataFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.PriceData)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.Trade)] = delegate(object o) {return TradeFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.Trade)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.Interval)] = delegate(object o) {return IntervalFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.Interval)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.NethousePosition)] = delegate(object o) {return NethousePositionFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.NethousePosition)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.MMQuote)] = delegate(object o) {return MMQuoteFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.MMQuote)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.BookOrder)] = delegate(object o) {return BookOrderFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.BookOrder)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.PurgeBook)] = delegate(object o) {return PurgeBookFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.PurgeBook)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.BookDelete)] = delegate(object o) {return BookDeleteFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.BookDelete)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.SymbolInfo)] = delegate(object o) {return SymbolInfoFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.SymbolInfo)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.SymbolStatus)] = delegate(object o) {return SymbolStatusFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.SymbolStatus)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.DerivativeInfo)] = delegate(object o) {return DerivativeInfoFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.DerivativeInfo)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.LastSale)] = delegate(object o) {return LastSaleFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.LastSale)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.LimitUpLimitDown)] = delegate(object o) {return LimitUpLimitDownFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.LimitUpLimitDown)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.IVGreeks)] = delegate(object o) {return IVGreeksFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.IVGreeks)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.ImbalanceStatus)] = delegate(object o) {return ImbalanceStatusFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.ImbalanceStatus)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.Alert)] = delegate(object o) {return AlertFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.Alert)o);};
            // Listed among the market-data entries but belongs to the Control namespace; it is
            // keyed like every other entry.
            formatters[typeof(SelmeRen.Streamer.Message.Control.MissedDataSent)] = delegate(object o) {return MissedDataSentFormatter.Fmt((SelmeRen.Streamer.Message.Control.MissedDataSent)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Marketdata.OrderExecuted)] = delegate(object o) {return OrderExecutedFormatter.Fmt((SelmeRen.Streamer.Message.Marketdata.OrderExecuted)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.ConnectionClose)] = delegate(object o) {return ConnectionCloseFormatter.Fmt((SelmeRen.Streamer.Message.Control.ConnectionClose)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.FlowMessage)] = delegate(object o) {return FlowMessageFormatter.Fmt((SelmeRen.Streamer.Message.Control.FlowMessage)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.Heartbeat)] = delegate(object o) {return HeartbeatFormatter.Fmt((SelmeRen.Streamer.Message.Control.Heartbeat)o);};
            formatters[typeof(SelmeRen.Streamer.Message.Control.ReconnectResponse)] = delegate(object o) {return ReconnectResponseFormatter.Fmt((SelmeRen.Streamer.Message.Control.ReconnectResponse)o);};

        }

        /// <summary>
        /// Gets its result in two steps: an exact-type dictionary lookup, then invoking the
        /// delegate it found or Unknown. A null msg throws NullReferenceException at GetType before
        /// any lookup.
        /// </summary>
        public string Fmt(object msg)
        {
            Format f;
            // TryGetValue leaves f null when the type is absent, so its bool result is ignored and
            // the null check below is used instead.
            formatters.TryGetValue(msg.GetType(), out f);
            // Example: a plain MarketdataMessage instance has no entry, so it reaches Unknown and
            // produces "MarketdataMessage (No formatter defined)".
            if (f == null)
                f = Unknown;
            return f(msg);
        }

        /// <summary>
        /// Uses only the short type name, without the namespace, so two unregistered types with the
        /// same name in different namespaces give identical text.
        /// </summary>
        private static string Unknown(object msg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(msg.GetType().Name).Append(" (No formatter defined)");
            return sb.ToString();
        }
    }
}
