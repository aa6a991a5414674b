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

        private readonly JsonMapper json; // class is immutable once constructed

        public StreamMessageJsonReader()
        {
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
            if (offset >= input.Length)
            {
                throw new ArgumentException("Offset outside input");
            }
            return (StreamMessage) json.Map(input, offset);
        }


        // {"message":"HEARTBEAT", "data":{:"timestamp"::1562836463574}}
        private static TypeMapping<Heartbeat> Heartbeat()
        {
            var PTM = new TypeMapping<Heartbeat>();

            PTM.New(() => new Heartbeat());
            PTM.Long("timestamp", (t, v) => t.Timestamp = v);

            return PTM;
        }


        // {"code":1,"reason":"message","requestId":1,"message":"CONNECT_RESPONSE","data":{"version":"1.1","reconnectThreshold":1024,"heartbeatIntervalS":5,"flowControlCheckInterval":60,"entitlements":["L1BlackBox-RT","L2BlackBox-RT"],"chainEnabled":true,"reconnectIntervalMs":500,"conflationMs":0,"rejectExcessiveConnection":false,"maxEntitlementsPerSubscription":250}}
        private static TypeMapping<ConnectResponse> ConnectResponse()
        {
            var PTM = new TypeMapping<ConnectResponse>();

            PTM.New(() => new ConnectResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            PTM.String("version", (t, v) => t.Version = v);
            PTM.Long("flowControlCheckInterval", (t, v) => t.FlowControlCheckInterval = (int) v);
            PTM.String("serverInstance", (t, v) => t.ServerInstance = v);
            PTM.Long("conflationMs", (t, v) => t.ConflationMs = (int) v);
            PTM.Bool("rejectExcessiveConnection", (t, v) => t.RejectExcessiveConnection = v);
            PTM.Long("maxEntitlementsPerSubscription", (t, v) => t.MaxEntitlementsPerSubscription = (int) v);

            return PTM;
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
            var PTM = new TypeMapping<ReconnectResponse>();

            PTM.New(() => new ReconnectResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            PTM.String("version", (t, v) => t.Version = v);
            PTM.Long("flowControlCheckInterval", (t, v) => t.FlowControlCheckInterval = (int) v);
            PTM.String("serverInstance", (t, v) => t.ServerInstance = v);
            PTM.Long("conflationMs", (t, v) => t.ConflationMs = (int) v);
            PTM.Bool("rejectExcessiveConnection", (t, v) => t.RejectExcessiveConnection = v);
            PTM.Long("maxEntitlementsPerSubscription", (t, v) => t.MaxEntitlementsPerSubscription = (int) v);
            PTM.List("entitlements", () => new System.Collections.Generic.List<StreamEntitlement>(), StreamEntitlement(), (t, v) => t.Entitlements = v);
            PTM.List("exchangeEntitlements", (t, v) => t.ExchangeEntitlements = v);

            return PTM;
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
            var PTM = new TypeMapping<SubscribeResponse>();

            PTM.New(() => new SubscribeResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);
            PTM.List("entitlements", () => new System.Collections.Generic.List<StreamEntitlement>(), StreamEntitlement(), (t, v) => t.Subscribed = v);
            PTM.List("invalidSymbols", (t, v) => t.InvalidSymbols = v );
            PTM.List("rejectedSymbols", (t, v) => t.RejectedSymbols = v );

            return PTM;
        }

        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"EXCHANGE_RESPONSE",
        // }
        private static TypeMapping<ExchangeSubscribeResponse> ExchangeSubscribeResponse()
        {
            var PTM = new TypeMapping<ExchangeSubscribeResponse>();

            PTM.New(() => new ExchangeSubscribeResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            return PTM;
        }

        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"EXCHANGE_UNSUBSCRIBE_RESPONSE",
        // }
        private static TypeMapping<ExchangeUnsubscribeResponse> ExchangeUnsubscribeResponse()
        {
            var PTM = new TypeMapping<ExchangeUnsubscribeResponse>();

            PTM.New(() => new ExchangeUnsubscribeResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            return PTM;
        }

        // {
        // "code":1,
        // "reason":"message",
        // "requestId":1,
        // "message":"NEWS_SUBSCRIBE_RESPONSE",
        // }
        private static TypeMapping<NewsSubscribeResponse> NewsSubscribeResponse()
        {
            var PTM = new TypeMapping<NewsSubscribeResponse>();

            PTM.New(() => new NewsSubscribeResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            return PTM;
        }
        // {"code":1,"reason":"message","requestId":1,"message":"STATS_RESPONSE","data":{"numberOfSubscribedSymbolsL1":0,"numberOfAvailableSymbolsL1":394439,"numberOfSubscribedSymbolsL2":0,"numberOfAvailableSymbolsL2":360095,"numberOfOpenedConnections":5,"numberOfAvailableConnections":495,"numberOfSubscribedExchanges":29}}
        private static TypeMapping<StatsResponse> StatsResponse()
        {
            var PTM = new TypeMapping<StatsResponse>();

            PTM.New(() => new StatsResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            PTM.Long("numberOfSubscribedSymbolsL1", (t, v) => t.NumberOfSubscribedSymbolsL1 = (int) v);
            PTM.Long("numberOfAvailableSymbolsL1", (t, v) => t.NumberOfAvailableSymbolsL1 = (int) v);
            PTM.Long("numberOfSubscribedSymbolsL2", (t, v) => t.NumberOfSubscribedSymbolsL2 = (int) v);
            PTM.Long("numberOfAvailableSymbolsL2", (t, v) => t.NumberOfAvailableSymbolsL2 = (int) v);
            PTM.Long("numberOfOpenedConnections", (t, v) => t.NumberOfOpenedConnections = (int) v);
            PTM.Long("numberOfAvailableConnections", (t, v) => t.NumberOfAvailableConnections = (int) v);
            PTM.Long("numberOfSubscribedExchanges", (t, v) => t.NumberOfSubscribedExchanges = (int) v);

            return PTM;
        }
        public static TypeMapping<StreamEntitlement> StreamEntitlement()
        {
            var PTM = new TypeMapping<StreamEntitlement>();

            PTM.New(() => new StreamEntitlement());
            PTM.String("symbol", (t, v) => t.Symbol = v);
            PTM.String("marketdatatype", (t, v) => t.Marketdatatype = ((MarketdataType) Enum.Parse(typeof(MarketdataType), v)));
            PTM.String("entitlement", (t, v) => t.Entitlement = ((StreamEntitlementType) Enum.Parse(typeof(StreamEntitlementType), v)));

            return PTM;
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
            var PTM = new TypeMapping<UnsubscribeResponse>();

            PTM.New(() => new UnsubscribeResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);
            PTM.List("unsubscribed", () => new System.Collections.Generic.List<StreamEntitlement>(), StreamEntitlement(), (t, v) => t.Unsubscribed = v);

            return PTM;
        }
        private static TypeMapping<ConnectionClose> ConnectionClose()
        {
            // {"code":1,"reason":"message","message":"CONNECTIONCLOSE","data":{"code":19,"reason":"Too many connections from same client ip address (2)"}}
            return new TypeMapping<ConnectionClose>().New(() => new ConnectionClose())
                .Long("code", (t, v) => t.Code = (int) v)
                .String("reason", (t, v) => t.Reason = v);
        }
        private static TypeMapping<SlowConnection> SlowConnection()
        {
            // {"code":1,"reason":"message","message":"SLOW_CONNECTION","data":{"code":43,"reason":"message","timesExceeded":4,"maxExceed":3,"currentDelta":2007,"sendingRate":-1,"millSinceLastReceivedMessage":0}}
            return new TypeMapping<SlowConnection>().New(() => new SlowConnection())
                .Long("timesExceeded", (t, v) => t.TimesExceeded = (int) v)
                .Long("maxExceed", (t, v) => t.MaxExceed = (int) v)
                .Long("currentDelta", (t, v) => t.CurrentDelta = (int) v)
                .Long("sendingRate", (t, v) => t.SendingRate = (int) v);
        }


        private static TypeMapping<InitialDataSent> InitialDataSent()
        {
            // {"code":1,"reason":"message","requestId":0,"message":"INITIAL_DATA_SENT","data":{"timestamp":1562836463574}}
            return new TypeMapping<InitialDataSent>().New(() => new InitialDataSent())
                .Long("timestamp", (t, v) => t.Timestamp = v)
                .Long("requestId", (t, v) => t.RequestId = v);
        }
        private static TypeMapping<ResubscribeMessage> ResubscribeMessage()
        {
            // {"code":1,"reason":"message","message":"RESUBSCRIBE_MESSAGE","data":{"timestamp":1562836484611}}
            return new TypeMapping<ResubscribeMessage>().New(() => new ResubscribeMessage())
                .Long("timestamp", (t, v) => t.Timestamp = v);
        }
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
            var PTM = new TypeMapping<AlertSubUnsubResponse>();

            PTM.New(() => new AlertSubUnsubResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            PTM.String("operation", (t, v) => t.Operation = v);

            return PTM;
        }
        private static TypeMapping<AuthTokenResponse> AuthTokenResponse()
        {
            // {"code":1,"reason":"message","requestId":1,"message":"AUTH_TOKEN_RESPONSE"}
            var PTM = new TypeMapping<AuthTokenResponse>();

            PTM.New(() => new AuthTokenResponse());
            PTM.Long("code", (t, v) => t.Code = (int) v);
            PTM.String("reason", (t, v) => t.Reason = v);
            PTM.Long("requestId", (t, v) => t.RequestId = (int) v);

            return PTM;
        }

    }
}
