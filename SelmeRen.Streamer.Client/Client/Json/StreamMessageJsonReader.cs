/*
 * Turns JSON control messages from the stream server, given as a char array and a start offset,
 * into typed StreamMessage objects. The constructor builds one JsonMapper, tells it which member
 * carries the type id, and gives it a TypeMapping for each control-message id. Read checks its
 * arguments and then leaves all parsing to that mapper. Each private factory builds a TypeMapping
 * that creates an empty message object and registers, per JSON member name, a setter that puts the
 * read long, string, bool or list onto that object. StreamEntitlement is public and is reused as
 * the element mapping wherever a list of entitlements is read.
 */
using System;
using SelmeRen.Streamer.Json;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;

namespace SelmeRen.Streamer.Client.Json
{
    /// <summary>
    /// Json parser
    /// </summary>
    /// <example>
    /// sample:{"streamVersion":1,"code":1,"message":"CONNECT_RESPONSE","timeStamp":1610387291226,"data":{"conflationMs":{"$numberInt":"250"},"flowControlCheckInterval":{"$numberInt":"6000"},"serverInstance":"c2fb8f00b9bd1a9a760b2be3d66f264212d5cad4_1_-206121534_1610313728475","version":"1.3","rejectExcessiveConnection":false,"maxEntitlementsPerSubscription":{"$numberInt":"3100003"}}}
    /// </example>
    internal class StreamMessageJsonReader
    {
        private static readonly Logger log = LoggerFactory.Get(typeof(StreamMessageJsonReader));

        /// <summary>
        /// Built only in the constructor and never reassigned in this class, so the mappings
        /// registered there are the ones every Read call uses.
        /// </summary>
        private readonly JsonMapper json; // class is immutable once constructed

        /// <summary>
        /// Registers sixteen control-message ids, each paired with a freshly built TypeMapping from
        /// the factories below. A message whose type id is not among them has no mapping here, and
        /// what Map does then is up to JsonMapper.
        /// </summary>
        public StreamMessageJsonReader()
        {
            // Each factory runs once per reader here. StreamEntitlement() is also called inside
            // the reconnect, subscribe and unsubscribe factories, so each of those list members
            // gets its own element mapping instance.
            json = new JsonMapper()
                .TypeIdProperty(JsonTypeId.MEMBER_NAME)
                .Add(JsonTypeId.Ctrl.HEARTBEAT, Heartbeat())
                .Add(JsonTypeId.Ctrl.CONNECT_RESPONSE, ConnectResponse())
                .Add(JsonTypeId.Ctrl.SUBSCRIBE_RESPONSE, SubscribeResponse())
                .Add(JsonTypeId.Ctrl.STATS_RESPONSE, StatsResponse())
                .Add(JsonTypeId.Ctrl.UNSUBSCRIBE_RESPONSE, UnsubscribeResponse())
                .Add(JsonTypeId.Ctrl.CONNECTIONCLOSE, ConnectionClose())
                .Add(JsonTypeId.Ctrl.SLOW_CONNECTION, SlowConnection())
                .Add(JsonTypeId.Ctrl.INITIAL_DATA_SENT, InitialDataSent())
                .Add(JsonTypeId.Ctrl.RESUBSCRIBE_MESSAGE, ResubscribeMessage())
                .Add(JsonTypeId.Ctrl.EXCHANGE_RESPONSE, ExchangeSubscribeResponse())
                .Add(JsonTypeId.Ctrl.EXCHANGE_UNSUBSCRIBE_RESPONSE, ExchangeUnsubscribeResponse())
                .Add(JsonTypeId.Ctrl.NEWS_SUBSCRIBE_RESPONSE, NewsSubscribeResponse())
                .Add(JsonTypeId.Ctrl.RECONNECT_RESPONSE, ReconnectResponse())
                .Add(JsonTypeId.Ctrl.MISSED_DATA_SENT, MissedDataSent())
                .Add(JsonTypeId.Ctrl.ALERTS_SUBUNSUB_RESPONSE, AlertSubUnsubResponse())
                .Add(JsonTypeId.Ctrl.AUTH_TOKEN_RESPONSE, AuthTokenResponse())
            ;
        }


        /// <exception cref="ArgumentException" />
        public StreamMessage Read (char[] input, int offset)
        {
            // The null test has to come first, because the Length and offset checks below would
            // otherwise dereference a null array and throw NullReferenceException instead of
            // ArgumentException.
            if (input == null)
            {
                throw new ArgumentException("Input cannot be null");
            }
            if (input.Length == 0)
            {
                throw new ArgumentException("Input cannot be empty");
            }
            if (offset < 0)
            {
                throw new ArgumentException("Offset cannot be negative");
            }
            // Together with the negative check, this keeps offset in 0..Length-1. For a 10-char
            // input, offset 9 is accepted and offset 10 is rejected, so Map is never handed a
            // start position past the last char.
            if (offset >= input.Length)
            {
                throw new ArgumentException("Offset outside input");
            }
            // The object from Map is cast to StreamMessage. A null result passes through the cast
            // as null, and a result of another type throws InvalidCastException rather than the
            // ArgumentException documented above.
            return (StreamMessage) json.Map(input, offset);
        }


        // {"message":"HEARTBEAT", "data":{:"timestamp"::1562836463574}}
        private static TypeMapping<Heartbeat> Heartbeat()
        {
            var mapping = new TypeMapping<Heartbeat>();

            mapping.New(() => new Heartbeat());
            // The timestamp stays a long, so millisecond values such as 1562836463574 are not
            // narrowed.
            mapping.Long("timestamp", (t, v) => t.Timestamp = v);

            return mapping;
        }


        // {"code":1,"reason":"message","requestId":1,"message":"CONNECT_RESPONSE","data":{"version":"1.1","reconnectThreshold":1024,"heartbeatIntervalS":5,"flowControlCheckInterval":60,"entitlements":["L1BlackBox-RT","L2BlackBox-RT"],"chainEnabled":true,"reconnectIntervalMs":500,"conflationMs":0,"rejectExcessiveConnection":false,"maxEntitlementsPerSubscription":250}}
        private static TypeMapping<ConnectResponse> ConnectResponse()
        {
            var mapping = new TypeMapping<ConnectResponse>();

            mapping.New(() => new ConnectResponse());
            // The code, reason and requestId setters narrow the long read from JSON to int with an
            // unchecked cast. Values within int range, such as 1, are kept as is. Anything above
            // 2147483647 would wrap to a negative number.
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            // Members in the sample with no setter here, such as heartbeatIntervalS, entitlements,
            // chainEnabled and reconnectIntervalMs, are not copied onto the ConnectResponse.
            mapping.String("version", (t, v) => t.Version = v);
            mapping.Long("flowControlCheckInterval", (t, v) => t.FlowControlCheckInterval = (int) v);
            mapping.String("serverInstance", (t, v) => t.ServerInstance = v);
            mapping.Long("conflationMs", (t, v) => t.ConflationMs = (int) v);
            mapping.Bool("rejectExcessiveConnection", (t, v) => t.RejectExcessiveConnection = v);
            // Narrowed to int like the other counts. The class example's 3100003 fits, and so does
            // the 250 shown in the sample above.
            mapping.Long("maxEntitlementsPerSubscription", (t, v) => t.MaxEntitlementsPerSubscription = (int) v);

            return mapping;
        }


        // {"code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"RECONNECT_RESPONSE",
        // "data":{
        //     "version":"1.1",
        //     "reconnectThreshold":1024,
        //     "heartbeatIntervalS":5,
        //     "flowControlCheckInterval":60,
        //     "entitlements":["L1BlackBox-RT","L2BlackBox-RT"],
        //     "exchangeEntitlements":["NAS"],
        //     "chainEnabled":true,
        //     "reconnectIntervalMs":500,
        //     "conflationMs":0,
        //     "rejectExcessiveConnection":false,
        //     "maxEntitlementsPerSubscription":250
        // }}
        private static TypeMapping<ReconnectResponse> ReconnectResponse()
        {
            // Registers the same scalar fields as ConnectResponse, in the same order, and adds two
            // list members that the connect mapping does not read.
            var mapping = new TypeMapping<ReconnectResponse>();

            mapping.New(() => new ReconnectResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            mapping.String("version", (t, v) => t.Version = v);
            mapping.Long("flowControlCheckInterval", (t, v) => t.FlowControlCheckInterval = (int) v);
            mapping.String("serverInstance", (t, v) => t.ServerInstance = v);
            mapping.Long("conflationMs", (t, v) => t.ConflationMs = (int) v);
            mapping.Bool("rejectExcessiveConnection", (t, v) => t.RejectExcessiveConnection = v);
            mapping.Long("maxEntitlementsPerSubscription", (t, v) => t.MaxEntitlementsPerSubscription = (int) v);
            // This overload takes a factory for the list object and an element mapping. Each array
            // element becomes a StreamEntitlement built by the StreamEntitlement() mapping and is
            // collected into the new List before the setter assigns it.
            mapping.List("entitlements", () => new System.Collections.Generic.List<StreamEntitlement>(), StreamEntitlement(), (t, v) => t.Entitlements = v);
            // Uses the shorter List overload, with no list factory and no element mapping. How the
            // elements are built is therefore left to the mapper and the type of
            // ExchangeEntitlements.
            mapping.List("exchangeEntitlements", (t, v) => t.ExchangeEntitlements = v);

            return mapping;
        }
        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"SUBSCRIBE_RESPONSE",
        // "data":{
        //     "subscribed":[
        //     {"symbol":"QQQ.NQ","marketdatatype":"REALTIME","entitlement":"L2"},
        //     {"symbol":"QSH.VI","marketdatatype":"REALTIME","entitlement":"L2"},
        //     {"symbol":"USERS.US","marketdatatype":"REALTIME","entitlement":"L2"}
        //     ],
        //     "invalidSymbols":["$USDCAD","$USDJPY","$USDKRW","XAU.AU","XAG.AU","XPD.AU","XPT.AU"],
        //     "rejectedSymbols":[]
        // }}
        private static TypeMapping<SubscribeResponse> SubscribeResponse()
        {
            // Besides code, reason and requestId, this mapping reads one entitlement list and two
            // symbol lists.
            var mapping = new TypeMapping<SubscribeResponse>();

            mapping.New(() => new SubscribeResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);
            // The elements go through the shared StreamEntitlement() mapping, so each parsed
            // entry's marketdatatype and entitlement strings must parse as enum names (see below).
            mapping.List("entitlements", () => new System.Collections.Generic.List<StreamEntitlement>(), StreamEntitlement(), (t, v) => t.Subscribed = v);
            // Symbol lists use the plain List overload. An empty array, such as rejectedSymbols in
            // the sample, goes to the same setter as a non-empty one.
            mapping.List("invalidSymbols", (t, v) => t.InvalidSymbols = v );
            mapping.List("rejectedSymbols", (t, v) => t.RejectedSymbols = v );

            return mapping;
        }

        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"EXCHANGE_RESPONSE",
        // }
        private static TypeMapping<ExchangeSubscribeResponse> ExchangeSubscribeResponse()
        {
            // This mapping and the ExchangeUnsubscribeResponse and NewsSubscribeResponse mappings
            // register only code, reason and requestId. Their samples carry no data object to
            // read.
            var mapping = new TypeMapping<ExchangeSubscribeResponse>();

            mapping.New(() => new ExchangeSubscribeResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            return mapping;
        }

        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"EXCHANGE_UNSUBSCRIBE_RESPONSE",
        // }
        private static TypeMapping<ExchangeUnsubscribeResponse> ExchangeUnsubscribeResponse()
        {
            var mapping = new TypeMapping<ExchangeUnsubscribeResponse>();

            mapping.New(() => new ExchangeUnsubscribeResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            return mapping;
        }

        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"NEWS_SUBSCRIBE_RESPONSE",
        // }
        private static TypeMapping<NewsSubscribeResponse> NewsSubscribeResponse()
        {
            var mapping = new TypeMapping<NewsSubscribeResponse>();

            mapping.New(() => new NewsSubscribeResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            return mapping;
        }
        // {"code":1,"reason":"message","requestId":1,"message":"STATS_RESPONSE","data":{"numberOfSubscribedSymbolsL1":0,"numberOfAvailableSymbolsL1":394439,"numberOfSubscribedSymbolsL2":0,"numberOfAvailableSymbolsL2":360095,"numberOfOpenedConnections":5,"numberOfAvailableConnections":495,"numberOfSubscribedExchanges":29}}
        private static TypeMapping<StatsResponse> StatsResponse()
        {
            var mapping = new TypeMapping<StatsResponse>();

            mapping.New(() => new StatsResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            // Each statistic is narrowed from long to int. The sample's largest value, 394439,
            // fits easily.
            mapping.Long("numberOfSubscribedSymbolsL1", (t, v) => t.NumberOfSubscribedSymbolsL1 = (int) v);
            mapping.Long("numberOfAvailableSymbolsL1", (t, v) => t.NumberOfAvailableSymbolsL1 = (int) v);
            mapping.Long("numberOfSubscribedSymbolsL2", (t, v) => t.NumberOfSubscribedSymbolsL2 = (int) v);
            mapping.Long("numberOfAvailableSymbolsL2", (t, v) => t.NumberOfAvailableSymbolsL2 = (int) v);
            mapping.Long("numberOfOpenedConnections", (t, v) => t.NumberOfOpenedConnections = (int) v);
            mapping.Long("numberOfAvailableConnections", (t, v) => t.NumberOfAvailableConnections = (int) v);
            mapping.Long("numberOfSubscribedExchanges", (t, v) => t.NumberOfSubscribedExchanges = (int) v);

            return mapping;
        }
        /// <summary>
        /// Element mapping for symbol entitlements. It is used by the three list registrations
        /// above and is public, so it is also reachable from outside the class.
        /// </summary>
        public static TypeMapping<StreamEntitlement> StreamEntitlement()
        {
            var mapping = new TypeMapping<StreamEntitlement>();

            mapping.New(() => new StreamEntitlement());
            mapping.String("symbol", (t, v) => t.Symbol = v);
            // Enum.Parse is called without the ignoreCase flag, so matching is case-sensitive. A
            // string that names no MarketdataType member throws ArgumentException, and a numeric
            // string such as "1" parses to that underlying value.
            mapping.String("marketdatatype", (t, v) => t.Marketdatatype = ((MarketdataType) Enum.Parse(typeof(MarketdataType), v)));
            // Parsed the same way into StreamEntitlementType, so a value like "L2" only succeeds
            // if that enum declares a member with exactly that name.
            mapping.String("entitlement", (t, v) => t.Entitlement = ((StreamEntitlementType) Enum.Parse(typeof(StreamEntitlementType), v)));

            return mapping;
        }


        private static TypeMapping<UnsubscribeResponse> UnsubscribeResponse()
        {
            // {
            // "code":1,
            // "reason":"message",
            // "requestId":1,
            // "message":"UNSUBSCRIBE_RESPONSE",
            // "data":{
            //  "unsubscribed":[
            //      {"symbol":"USDAUD.FX","marketdatatype":"REALTIME","entitlement":"L2"},
            //      {"symbol":"USDJPY.FX","marketdatatype":"REALTIME","entitlement":"L2"},
            //      {"symbol":"USDKRW.FX","marketdatatype":"REALTIME","entitlement":"L2"}
            //      ]
            // }}
            var mapping = new TypeMapping<UnsubscribeResponse>();

            mapping.New(() => new UnsubscribeResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);
            // The unsubscribed array goes through the shared StreamEntitlement() mapping, so its
            // entries are built the same way as subscription entries.
            mapping.List("unsubscribed", () => new System.Collections.Generic.List<StreamEntitlement>(), StreamEntitlement(), (t, v) => t.Unsubscribed = v);

            return mapping;
        }
        /// <summary>
        /// Written in chained form: New and each registration hand back the TypeMapping, so the
        /// whole expression is the finished mapping. Only code and reason are registered, with no
        /// requestId.
        /// </summary>
        private static TypeMapping<ConnectionClose> ConnectionClose()
        {
            // {"code":1,"reason":"message","message":"CONNECTIONCLOSE","data":{"code":19,"reason":"Too many connections from same client ip address (2)"}}
            return new TypeMapping<ConnectionClose>().New(() => new ConnectionClose())
                .Long("code", (t, v) => t.Code = (int) v)
                .String("reason", (t, v) => t.Reason = v);
        }
        /// <summary>
        /// Only the four rate counters are registered. Code, reason and
        /// millSinceLastReceivedMessage from the sample have no setter. A sendingRate of -1
        /// survives the int cast unchanged.
        /// </summary>
        private static TypeMapping<SlowConnection> SlowConnection()
        {
            // {"code":1,"reason":"message","message":"SLOW_CONNECTION","data":{"code":43,"reason":"message","timesExceeded":4,"maxExceed":3,"currentDelta":2007,"sendingRate":-1,"millSinceLastReceivedMessage":0}}
            return new TypeMapping<SlowConnection>().New(() => new SlowConnection())
                .Long("timesExceeded", (t, v) => t.TimesExceeded = (int) v)
                .Long("maxExceed", (t, v) => t.MaxExceed = (int) v)
                .Long("currentDelta", (t, v) => t.CurrentDelta = (int) v)
                .Long("sendingRate", (t, v) => t.SendingRate = (int) v);
        }


        /// <summary>
        /// Unlike most mappings, requestId is assigned here as the raw long with no int cast, the
        /// same as the timestamp.
        /// </summary>
        private static TypeMapping<InitialDataSent> InitialDataSent()
        {
            // {"code":1,"reason":"message","requestId":0,"message":"INITIAL_DATA_SENT","data":{"timestamp":1562836463574}}
            return new TypeMapping<InitialDataSent>().New(() => new InitialDataSent())
                .Long("timestamp", (t, v) => t.Timestamp = v)
                .Long("requestId", (t, v) => t.RequestId = v);
        }
        /// <summary>
        /// Only the timestamp is registered. The code and reason in the sample are not copied onto
        /// the ResubscribeMessage.
        /// </summary>
        private static TypeMapping<ResubscribeMessage> ResubscribeMessage()
        {
            // {"code":1,"reason":"message","message":"RESUBSCRIBE_MESSAGE","data":{"timestamp":1562836484611}}
            return new TypeMapping<ResubscribeMessage>().New(() => new ResubscribeMessage())
                .Long("timestamp", (t, v) => t.Timestamp = v);
        }
        /// <summary>
        /// Registers the same two members as InitialDataSent, both kept as long.
        /// </summary>
        private static TypeMapping<MissedDataSent> MissedDataSent()
        {
            // {"code":1,"reason":"message","requestId":0,"message":"MISSED_DATA_SENT","data":{"timestamp":1562836463574}}
            return new TypeMapping<MissedDataSent>().New(() => new MissedDataSent())
                .Long("timestamp", (t, v) => t.Timestamp = v)
                .Long("requestId", (t, v) => t.RequestId = v);
        }

        private static TypeMapping<AlertSubUnsubResponse> AlertSubUnsubResponse()
        {
            // {"code":1,"reason":"message","requestId":1,"message":"ALERT_REQ","data":{"code":1,"reason":"message","requestId":1,"operation":"TOP10"}}
            var mapping = new TypeMapping<AlertSubUnsubResponse>();

            // The three shared fields are narrowed to int as in the other response mappings.
            mapping.New(() => new AlertSubUnsubResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            // Kept as the raw string, for example "TOP10", with no enum parsing, unlike the
            // entitlement fields.
            mapping.String("operation", (t, v) => t.Operation = v);

            return mapping;
        }
        private static TypeMapping<AuthTokenResponse> AuthTokenResponse()
        {
            // {"code":1,"reason":"message","requestId":1,"message":"AUTH_TOKEN_RESPONSE"}
            var mapping = new TypeMapping<AuthTokenResponse>();

            // The sample has no data object, so only the three shared fields are registered.
            mapping.New(() => new AuthTokenResponse());
            mapping.Long("code", (t, v) => t.Code = (int) v);
            mapping.String("reason", (t, v) => t.Reason = v);
            mapping.Long("requestId", (t, v) => t.RequestId = (int) v);

            return mapping;
        }

    }
}
