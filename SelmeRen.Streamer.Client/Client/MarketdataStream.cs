using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Text.RegularExpressions;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Client.MessageProcessing;
using SelmeRen.Streamer.Client.MessageProcessing.Stats;
namespace SelmeRen.Streamer.Client
{
	/// <summary>
	/// The marketdata stream represents the API for interacting with SelmeRen's real-time endpoint.
	/// </summary>
	public class MarketdataStream : IDisposable
	{
		private static readonly Logger log = LoggerFactory.Get(typeof(MarketdataStream));

        /// <summary>
        /// A single instance shared by every stream and by every call that passes no options.
        /// BuildRequest copies its values into each request, so changing it changes the defaults
        /// for all later calls.
        /// </summary>
        private static  SubscriptionOptions DEFAULT_SUBSCRIPTION_OPTIONS = new SubscriptionOptions();

        /// <summary>
        /// When batching, a consolidated symbol in an orderbook subscription counts as this many
        /// entitlements per requested type.
        /// </summary>
        private static readonly int CONSOLIDATED_SYMBOL_ENTITLEMENTS_COEFFICIENT = 14;

        /// <summary>
        /// Symbols ending in this suffix are treated as consolidated when entitlements are counted.
        /// </summary>
        private static readonly string CONSOLIDATED_SYMBOL_SUFFIX = ":CC";

        /// <summary>
        /// Represents various subscription options.
        /// </summary>
        public class SubscriptionOptions
        {
            /// <summary>
            /// Constructs a new instance of the SubscriptionOptions.
            /// </summary>
            public SubscriptionOptions()
            {
                SkipHeavyInitialLoad = false;
                Conflation = null;
                IntervalPeriod = null;
            }

            /// <summary>
            /// Determines whether the subscription should load any initial data that might be slow. This is useful
            /// if the client is capable of building its own initial data or for processing large sets of data. When
            /// set to true, certain message types will not be sent until after the streaming has started and the
            /// initial data loading has finished.
            /// </summary>
            public bool SkipHeavyInitialLoad { get; set; }

            /// <summary>
            /// A signed integer that represents the conflation to be used for the symbol. A positive number will
            /// conflate upstream from the SelmeRen servers and a negative value will conflate downstream from
            /// SelmeRen servers. If set along with the intervalPeriod periods messages will be conflated on the
            /// intervals (ex. intervalPeriod=10, conflation=5 will result in messages every 5 seconds but only on
            /// the 10-second marks (i.e. 0, 10, 20, ...)).
            ///
            /// This applies to the following message types - NBBO, LEVEL2, CONTRIBUTOR, OHLC.
            /// </summary>
            public int? Conflation { get; set; }

            /// <summary>
            /// A signed integer in ms that represents the period that conflation will be performed within
            /// (ex. whether to conflate based on 10-second or minute periods). If set along with the conflation
            /// periods messages will be conflated on the intervals (ex. intervalPeriod=10, conflation=5 will result
            /// in messages every 5 seconds but only on the 10-second marks (i.e. 0, 10, 20, ...)).
            ///
            /// This applies to the following message types - OHLC.
            /// </summary>
            public int? IntervalPeriod { get; set; }
        }

        /// <summary>
        /// Represents various exchange subscription options.
        /// </summary>
        public class ExchangeSubscriptionOptions
        {
            /// <summary>
            /// Constructs a new instance of the ExchangeSubscriptionOptions.
            /// </summary>
            public ExchangeSubscriptionOptions()
            {
                Conflation = null;
            }

            /// <summary>
            /// A signed integer that represents the conflation to be used for the exchange. A positive number will
            /// conflate upstream from the SelmeRen servers and a negative value will conflate downstream from
            /// SelmeRen servers.
            /// </summary>
            public int? Conflation { get; set; }
        }

        /// <summary>
        /// Represents various news subscription options.
        /// </summary>
        public class NewsSubscriptionOptions
        {
            /// <summary>
            /// Constructs a new instance of the NewsSubscriptionOptions.
            /// </summary>
            public NewsSubscriptionOptions()
            {
                SkipHeavyInitialLoad = false;
            }

             /// <summary>
            /// Determines whether the subscription should load any initial data that might be slow. This is useful
            /// if the client is capable of building its own initial data or for processing large sets of data. When
            /// set to true, certain message types will not be sent until after the streaming has started and the
            /// initial data loading has finished.
            /// </summary>
            public bool SkipHeavyInitialLoad { get; set; }
        }

        /// <summary>
        /// Represents alert subscription options.
        /// </summary>
        public class AlertSubscriptionOptions
        {
            /// <summary>
            /// Constructs a new instance of the AlertSubscriptionOptions.
            /// </summary>
            public AlertSubscriptionOptions()
            {
                Operation = null;
            }

            /// <summary>
            /// [subscribe|unsubscribe|overwrite] Subscribe or unsubscribe to an existing alert on the stream session.
            /// Supported values: subscribe|unsubscribe|overwrite
            /// </summary>
            public string Operation { get; set; }


        }

        /// <summary>
        /// Represents various Auth token options.
        /// </summary>
        public class AuthTokenOptions
        {
            /// <summary>
            /// Constructs a new instance of the AuthTokenOptions.
            /// </summary>
            public AuthTokenOptions()
            {
                AuthMethod = null;
                AuthParams = null;
            }

            /// <summary>
            /// Authentication method: oauth
            /// </summary>
            public string AuthMethod { get; set; }

            /// <summary>
            /// Authentication parameters
            /// </summary>
            public Dictionary<string, object> AuthParams { get; set; }
        }

        /// <summary>
        /// OnMessage called for every new market data.
        /// </summary>
        public OnMessage OnMessage { get { return _onmessage; } set { _onmessage = value; } }

        /// <summary>
        /// OnError called when an exception occurs.
        /// </summary>
        public OnError OnError { get { return _onerror; } set { _onerror = value; } }

        /// <summary>
        /// OnCtrlMessage called for every control message.
        /// The class CtrlMessage is an interface for all concrete event types (SubscribedMessage, UnsubscribedMessage,
        /// ConnectionEvent, ...)
        /// </summary>
        public OnCtrlMessage OnCtrlMessage { get { return _onctrlmessage; } set { _onctrlmessage = value; } }

        /// <summary>
        /// OnReconnect called when a reconnect is performed.
        /// </summary>
        public OnReconnect OnReconnect { get { return _onReconnect; } set { _onReconnect = value; } }

        /// <summary>
        /// State is the state of the underlying websocket
        /// </summary>
        public STATE State { get { return stream.State; } private set {
            // The setter is private and always throws; State is read from the underlying stream.
            throw new NotSupportedException();
        }}

        /// <summary>
        /// OnStateChange should be set before the stream is opened. The callback is called when the web socket
        /// state changes. Sending messages on the even should be avoided since the state could change while the
        /// event is being processed.
        /// </summary>
        public OnStateChange OnStateChange { private get; set; }

        /// <summary>
        /// The constructor should not be invoked directly.
        /// </summary>
        /// <param name="stream">the underlying stream</param>
        /// <param name="format">the mime type of the underlying messages</param>
        /// <param name="config">the marketdata stream configuration</param>
        internal MarketdataStream(Stream stream, string format, MarketdataStreamConfig config)
        {
            this.stream = stream;
            this.format = format;
            this.subscribeMessageTracker = new SubscribeMessageTracker();
            this.unsubscribeMessageTracker = new UnsubscribeMessageTracker();
            // ProcessStreamMessage is handed to the processor as its callback, so the user
            // handlers run under whichever processor is chosen here. Only the asynchronous one is
            // given a queue capacity.
            if (config.IsSynchronousMessageProcessing()) {
                this.messageProcessor = new SynchronousMessageProcessor(ProcessStreamMessage, config.EnableMetrics());
            } else {
                this.messageProcessor = new AsynchronousMessageProcessor(ProcessStreamMessage, config.QueueCapacity(),
                                                           config.EnableMetrics());
            }
        }

        public IStreamMetrics GetMetrics()
        {
            return messageProcessor.GetMetrics();
        }

        public void ResetMetrics()
        {
            messageProcessor.ResetMetrics();
        }

        /// <summary>
        /// Opens the strean and completes the handshaking process.
        /// </summary>
        /// <param name="uri">the url to connect to</param>
        /// <param name="credentials">the authentication credentials</param>
        public void Open(string uri, AuthCredentials credentials)
        {
            if (uri == null)
            {
                throw new ArgumentException("Uri cannot be null");
            }
            if (credentials == null)
            {
                throw new ArgumentException("Credentials cannot be null");
            }

            // Add message and error handler
            stream.OnMessage = OnStreamMessage;
            // Marketdata and control messages both enter the same processor, and
            // ProcessStreamMessage later sorts them by type.
            stream.OnCtrlMessage = OnStreamMessage;
            stream.OnError = OnStreamError;

			// The delegate held at this moment is copied to the stream. Setting OnStateChange
			// after Open does not reach the stream, which is why it must be set first.
			this.stream.OnStateChange = this.OnStateChange;

            // Set state change to be notified about reconnect
            stream.onStreamReconnect = onStreamReconnect;
                                                                                
            // Open the stream and check the connet response if it has been accepted
            var connectResponse = stream.Open(uri, credentials);
            // On a non-OK response the processor is not started, and the handlers stay attached to
            // the stream.
            if (connectResponse.Code != ResponseCodes.OK_CODE)
            {
                throw new StreamException("Open stream failed {0} {1}", connectResponse.Code, connectResponse.Reason);
            }
            // Stored before processing starts. PrepareRequests reads it to size the subscription
            // batches.
            maxEntitlementsPerSubscription = connectResponse.MaxEntitlementsPerSubscription;

            // Activate message processing
            messageProcessor.Start();
        }

        /// <summary>
        /// Runs when the stream reports a reconnect. A non-OK response throws before the limit is
        /// updated or processing restarts. That exception goes to whoever invoked this delegate,
        /// not to OnError.
        /// </summary>
        private void onStreamReconnect(ConnectResponse response, string reason) {
            // Read once so that a concurrent change of the callback cannot make the null check and
            // the call see different values.
            OnReconnect onReconnect = OnReconnect;
            if (response.Code != ResponseCodes.OK_CODE)
            {
                throw new StreamException("Open stream failed {0} {1}", response.Code, response.Reason);
            }
            maxEntitlementsPerSubscription = response.MaxEntitlementsPerSubscription;

            // Activate message processing
            messageProcessor.Stop();
            messageProcessor.Start();

            if (onReconnect != null)
            {
                try
                {
                    onReconnect(reason);
                }
                catch (Exception e)
                {
                    log.Debug(e, "On reconnect callback threw an exception.");
                    // A failing reconnect callback is reported through OnError and does not undo
                    // the restart above.
                    OnStreamError(new HandlerInvocationException(e));
                }
            }
        }

        /// <summary>
        /// Initiate message processing which will start the appropriate handler.
        /// </summary>
        /// <param name="message">the message to process</param>
        private void OnStreamMessage(StreamMessage message)
        {
            messageProcessor.HandleMessage(message);
        }

        /// <summary>
        /// Handle the message depending if it is a marketdata or control message.
        /// Triggers the handlers.
        /// </summary>
        /// <param name="message">the message to process</param>
        private void ProcessStreamMessage(StreamMessage message)
        {
            // Messages that are neither marketdata nor control are dropped without notice.
            if (message is MarketdataMessage) {
                CallOnMarketdata((MarketdataMessage)message);
            } else if (message is CtrlMessage) {
                CallOnCtrlMessage((CtrlMessage)message);
            }
        }

        /// <summary>
        /// Triggers the OnMessage method.
        /// </summary>
        /// <param name="data">the data to trigger the on message with.</param>
        private void CallOnMarketdata(MarketdataMessage data) {
            // Copying the volatile field into a local means a concurrent set to null between the
            // check and the call cannot cause a NullReferenceException. The handler's exception is
            // logged and passed to OnError wrapped, so ProcessStreamMessage still returns
            // normally.
            OnMessage onMessage = this.OnMessage;
            if (onMessage == null)
            {
                return;
            }
            try
            {
                onMessage(data);
            }
            catch (Exception e)
            {
                log.Debug(e, "On message callback threw an exception.");
                OnStreamError(new HandlerInvocationException(e));
            }
        }

        /// <summary>
        /// Triggers the OnCtrlMessage method
        /// </summary>
        /// <param name="message">the message to send on the on ctrl message</param>
        private void CallOnCtrlMessage(CtrlMessage message) {
            // Same pattern as CallOnMarketdata: the callback is copied once, and its exceptions go
            // to OnError wrapped.
            OnCtrlMessage onCtrlMessage = this.OnCtrlMessage;
            if (onCtrlMessage == null) {
                return;
            }
            try {
                onCtrlMessage(message);
            } catch (Exception e) {
                log.Debug(e, "On ctrl message callback threw an exception.");
                OnStreamError(new HandlerInvocationException(e));
            }
        }

        /// <summary>
        /// The on error this will trigger the OnError callback if not null.
        /// Calls within OnError are placed into a try catch for safety.
        /// </summary>
        /// <param name="e">exception to be triggered upon with the on error callback.</param>
        private void OnStreamError(Exception e)
        {
            // Exceptions thrown by OnError are only logged and never passed back to OnError, so a
            // failing error handler cannot recurse.
            var onError = this.OnError;
            if (onError == null)
            {
                return;
            }
            try
            {
                onError(e);
            }
            catch (Exception x)
            {
                log.Warn("On error callback threw an exception. Reason {0}: {1}", x.GetType().Name, x.Message);
                log.Debug(x, "On error callback threw an exception.");
            }
        }

        /// <summary>
        /// Subscribes synchronously to the SPSTREAM.
        /// Invokes all callbacks prior to returning.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        public SubscribeResponse Subscribe(string[] symbols, MarketdataType[] types)
        {
            return  Subscribe(symbols, types, DEFAULT_SUBSCRIPTION_OPTIONS);
        }

        /// <summary>
        /// Subscribes synchronously to the SPSTREAM.
        /// Invokes all callbacks prior to returning.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        /// <param name="options">the subscription options to use</param>
        public SubscribeResponse Subscribe(string[] symbols, MarketdataType[] types, SubscriptionOptions options)
        {
            if (symbols == null)
            {
                throw new ArgumentException("Symbols cannot be null");
            }
            if (symbols.Length == 0)
            {
                throw new ArgumentException("Symbols cannot be empty");
            }
            if (types == null)
            {
                throw new ArgumentException("Types cannot be null");
            }
            if (types.Length == 0)
            {
                throw new ArgumentException("Types cannot be empty");
            }
            // The tracker is shared by every synchronous subscribe on this stream, so the lock
            // keeps the batches of concurrent calls from mixing. The finally block runs after the
            // return value is taken. Because clean replaces the object instead of emptying it, the
            // returned response is not wiped.
            lock (subscribeMessageTracker) // one call's responses at a time in the shared tracker
            try
            {
                List<SubscribeRequest> requests = PrepareRequests(symbols, types, options, ActionType.SUBSCRIBE);
                foreach (SubscribeRequest request in requests) {
                    subscribeMessageTracker.CombineResponse((SubscribeResponse) stream.Send(request));
                }
                return subscribeMessageTracker.getCombinedResponse();
            }
            finally
            {
                subscribeMessageTracker.clean();
            }
        }

        /// <summary>
        /// Subscribe asynchronously to the SPSTREAM.
        /// Invokes async the callbacks when data is available.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        /// <param name="options">options for the subscription like conflation</param>
        /// <returns>Task of SubscribeResponse</returns>
        public Task<SubscribeResponse> SubscribeAsync(String[] symbols, MarketdataType[] types, SubscriptionOptions options)
        {
            if (symbols == null)
            {
                throw new ArgumentException("Symbols cannot be null");
            }
            if (symbols.Length == 0)
            {
                throw new ArgumentException("Symbols cannot be empty");
            }
            if (types == null)
            {
                throw new ArgumentException("Types cannot be null");
            }
            if (types.Length == 0)
            {
                throw new ArgumentException("Types cannot be empty");
            }
            // Batches are built on the calling thread. Argument errors are therefore thrown before
            // the task starts, and the entitlement limit in effect at the call is the one used.
            List<SubscribeRequest> requests = PrepareRequests(symbols, types, options, ActionType.SUBSCRIBE);
            return Task<SubscribeResponse>.Factory.StartNew(() =>
            {
                try
                {
                    // Each call gets its own tracker, so async calls need no lock and never touch
                    // the shared one.
                    SubscribeMessageTracker subscribeMessageTracker = new SubscribeMessageTracker();
                    List<Task<SubscribeResponse>> subscribeTasks = new List<Task<SubscribeResponse>>();
                    foreach (SubscribeRequest request in requests) {
                        // All batch requests are in flight at once. Responses are combined in
                        // request order, not arrival order.
                        subscribeTasks.Add(stream.SendAsync<SubscribeResponse>(request));
                    }
                    // If any send faults, WaitAll throws an AggregateException and none of the
                    // successful responses are returned.
                    Task.WaitAll(subscribeTasks.ToArray());
                    foreach (Task<SubscribeResponse> subscribeTask in subscribeTasks) {
                        subscribeMessageTracker.CombineResponse(subscribeTask.Result);
                    }
                    return subscribeMessageTracker.getCombinedResponse();
                }
                catch (AggregateException ex)
                {
                    // Only the first inner exception is rethrown. The task faults with it, so
                    // awaiting yields that exception, while Wait or Result wrap it again in an
                    // AggregateException.
                    throw ex.InnerException;
                }
            });
        }

        /// <summary>
        /// Subscribes synchronously to exchange messages for the SPSTREAM.
        /// Invokes all callbacks prior to returning.
        /// </summary>
        /// <param name="exchange">exchange to subscribe to; if omitted the trade data for all exchanges void of the specified exchange will be sent.</param>
        /// <param name="options">options for the subscription like conflation</param>
        public ExchangeSubscribeResponse SubscribeExchange(string exchange, ExchangeSubscriptionOptions options)
        {
            if (exchange == null)
            {
                throw new ArgumentException("Exchange cannot be null");
            }
            if (exchange.Length == 0)
            {
                throw new ArgumentException("Exchange cannot be empty");
            }
            ExchangeSubscribeRequest request = new ExchangeSubscribeRequest();
            request.Exchange = exchange;
            request.Action = ActionType.SUBSCRIBE;
            request.Mimetype = format;
            // Only conflation is taken from the options, and only when it is set.
            if (options != null && options.Conflation != null) {
                request.Conflation = options.Conflation;
            }
            return (ExchangeSubscribeResponse) stream.Send(request);
        }

        /// <summary>
        /// Subscribes asynchronously to exchange messages for the SPSTREAM.
        /// Invokes all callbacks prior to returning.
        /// </summary>
        /// <param name="exchange">exchange to subscribe to; if omitted the trade data for all exchanges void of the specified exchange will be sent.</param>
         /// <param name="options">the subscription options to use</param>
        public Task<ExchangeSubscribeResponse> SubscribeExchangeAsync(String exchange, ExchangeSubscriptionOptions options)
        {
            if (exchange == null)
            {
                throw new ArgumentException("Exchange cannot be null");
            }
            if (exchange.Length == 0)
            {
                throw new ArgumentException("Exchange cannot be empty");
            }
            ExchangeSubscribeRequest request = new ExchangeSubscribeRequest();
            request.Exchange = exchange;
            request.Action = ActionType.SUBSCRIBE;
            request.Mimetype = format;
            if (options != null && options.Conflation != null) {
            request.Conflation = options.Conflation;
            }
            return Task<ExchangeSubscribeResponse>.Factory.StartNew(() =>
            {
                try
                {
                    // The wrapper task blocks a pool thread on Wait. A faulted send reaches the
                    // catch and is rethrown as its inner exception.
                    Task<ExchangeSubscribeResponse> subscribeTask = stream.SendAsync<ExchangeSubscribeResponse>(request);
                    subscribeTask.Wait();
                    return subscribeTask.Result;
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerException;
                }
            });
        }

        /// <summary>
        /// Subscribes synchronously to alert messages for the SPSTREAM.
        /// Invokes all callbacks prior to returning.
        /// </summary>
        /// <param name="operation">enum<br>[subscribe|unsubscribe|overwrite] subscribe/unsubscribe to alert topics in existing
        /// subscriptions.</param>
        /// <param name="options">the subscription options to use</param>
        public AlertSubUnsubResponse SubUnsubAlert(string operation, AlertSubscriptionOptions options)
        {
            if (operation == null)
            {
                throw new ArgumentException("operation cannot be null");
            }
            if (operation.Length == 0)
            {
                throw new ArgumentException("operation cannot be empty");
            }
            AlertSubscribeRequest request = new AlertSubscribeRequest();
            request.Operation = operation;
            request.Mimetype = format;
            return (AlertSubUnsubResponse) stream.Send(request);
        }

        /// <summary>
        /// Subscribes asynchronously to alert messages for the SPSTREAM.
        /// Invokes all callbacks prior to returning.
        /// </summary>
        /// <param name="operation">enum<br>[subscribe|unsubscribe|overwrite] subscribe/unsubscribe to alert topics in existing
        /// subscriptions.</param>
        /// <param name="options">the subscription options to use</param>
        public Task<AlertSubUnsubResponse> SubUnsubAlertAsync(string operation, AlertSubscriptionOptions options)
        {
            if (operation == null)
            {
                throw new ArgumentException("Operation cannot be null");
            }
            if (operation.Length == 0)
            {
                throw new ArgumentException("Operation cannot be empty");
            }
            AlertSubscribeRequest request = new AlertSubscribeRequest();
            request.Operation = operation;
            request.Mimetype = format;
            return Task<AlertSubUnsubResponse>.Factory.StartNew(() =>
            {
                try
                {
                    Task<AlertSubUnsubResponse> subscribeTask = stream.SendAsync<AlertSubUnsubResponse>(request);
                    subscribeTask.Wait();
                    return subscribeTask.Result;
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerException;
                }
            });
        }

        /// <summary>
        /// Unsubscribes synchronously from exchange messages for the SPSTREAM.
        /// Calls the on subscribed and on ctrl message for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="exchange">exchange to subscribe to; if omitted the trade data for all exchanges void of the specified exchange will be sent.</param>
        /// <param name="options">options for the subscription like conflation</param>
        public ExchangeUnsubscribeResponse UnsubscribeExchange(String exchange, ExchangeSubscriptionOptions options)
        {
            if (exchange == null)
            {
                throw new ArgumentException("Exchange cannot be null");
            }
            if (exchange.Length == 0)
            {
                throw new ArgumentException("Exchange cannot be empty");
            }
            ExchangeSubscribeRequest request = new ExchangeSubscribeRequest();
            request.Exchange = exchange;
            request.Action = ActionType.UNSUBSCRIBE;
            request.Mimetype = format;
            return (ExchangeUnsubscribeResponse) stream.Send(request);
        }

        /// <summary>
        /// Unsubscribes asynchronously from exchange messages for the SPSTREAM.
        /// Calls the on subscribed and on ctrl message for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="exchange">exchange to subscribe to; if omitted the trade data for all exchanges void of the specified exchange will be sent.</param>
        /// <param name="options">options for the subscription like conflation</param>
        public Task<ExchangeUnsubscribeResponse> UnsubscribeExchangeAsync(String exchange, ExchangeSubscriptionOptions options)
        {
            if (exchange == null)
            {
                throw new ArgumentException("Exchange cannot be null");
            }
            if (exchange.Length == 0)
            {
                throw new ArgumentException("Exchange cannot be empty");
            }
            ExchangeSubscribeRequest request = new ExchangeSubscribeRequest();
            request.Exchange = exchange;
            request.Action = ActionType.UNSUBSCRIBE;
            request.Mimetype = format;
            return Task<ExchangeUnsubscribeResponse>.Factory.StartNew(() =>
            {
                try
                {
                    Task<ExchangeUnsubscribeResponse> subscribeTask = stream.SendAsync<ExchangeUnsubscribeResponse>(request);
                    subscribeTask.Wait();
                    return subscribeTask.Result;
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerException;
                }
            });
        }


        /// <summary>
        /// Updates the OAuth token synchronously for the SPSTREAM session.
        /// Calls the on auth token response for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="oauthToken">oauth token.</param>
        /// <param name="previousToken">the old oauth token.</param>
        /// <param name="options">options for the auth token</param>
        public AuthTokenResponse UpdateOAuthToken(String oauthToken, string previousToken, AuthTokenOptions options)
        {
            if (oauthToken == null)
            {
                throw new ArgumentException("oauth token cannot be null");
            }
            if (oauthToken.Length == 0)
            {
                throw new ArgumentException("oauth token cannot be empty");
            }
            if (previousToken == null)
            {
                throw new ArgumentException("previous token cannot be null");
            }
            if (previousToken.Length == 0)
            {
                throw new ArgumentException("previous token cannot be empty");
            }
            AuthTokenRequest request = new AuthTokenRequest();
            // Both tokens are sent in AuthParams under these two keys, with the method fixed to
            // oauth. Both must be non-empty.
            request.AuthMethod = "oauth";
            Dictionary<string, object> authParams = new Dictionary<string, object>();
            authParams["previousToken"] = previousToken;
			authParams["oauthToken"] = oauthToken;
			request.AuthParams = authParams;
            request.Mimetype = format;
            return (AuthTokenResponse) stream.Send(request);
        }


        /// <summary>
        /// Updates the OAuth token asynchronously for the SPSTREAM session.
        /// Calls the on auth token response for each acknowledgment sent from the server.
        /// </summary> 
        /// <param name="oauthToken">oauth token.</param>
        /// <param name="previousToken">the old oauth token.</param>
        /// <param name="options">options for the auth token</param>
        public Task<AuthTokenResponse> UpdateOAuthTokenAsync(String oauthToken, string previousToken, AuthTokenOptions options)
        {
            if (oauthToken == null)
            {
                throw new ArgumentException("oauth token cannot be null");
            }
            if (oauthToken.Length == 0)
            {
                throw new ArgumentException("oauth token cannot be empty");
            }
            if (previousToken == null)
            {
                throw new ArgumentException("previous token cannot be null");
            }
            if (previousToken.Length == 0)
            {
                throw new ArgumentException("previous token cannot be empty");
            }

            AuthTokenRequest request = new AuthTokenRequest();
            request.AuthMethod = "oauth";
            Dictionary<string, object> authParams = new Dictionary<string, object>();
            authParams["previousToken"] = previousToken;
			authParams["oauthToken"] = oauthToken;
			request.AuthParams = authParams;
            request.Mimetype = format;
            return Task<AuthTokenResponse>.Factory.StartNew(() =>
            {
                try
                {
                    Task<AuthTokenResponse> subscribeTask = stream.SendAsync<AuthTokenResponse>(request);
                    subscribeTask.Wait();
                    return subscribeTask.Result;
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerException;
                }
            });
        }

        private int GetUpdatedNumberOfEntitlements(int numberOfSubscriptionTypes, int currentApproximateNumberOfEntitlements, String symbol, Boolean isOrderbookSubscription)
        {
            int result = currentApproximateNumberOfEntitlements;
            // Example: with two types, one of them ORDERBOOK, a symbol ending in ":CC" adds 28 and
            // any other symbol adds 2. The && short-circuits, so a null symbol only throws here
            // when ORDERBOOK is requested.
            if (isOrderbookSubscription && IsConsolidatedSymbol(symbol)) {
                result += (CONSOLIDATED_SYMBOL_ENTITLEMENTS_COEFFICIENT * numberOfSubscriptionTypes);
            } else {
                result += numberOfSubscriptionTypes;
            }
            return result;
        }

        /// <summary>
        /// Plain suffix test; only symbols ending in the suffix count as consolidated.
        /// </summary>
        private Boolean IsConsolidatedSymbol(String symbol) {
            return symbol.EndsWith(CONSOLIDATED_SYMBOL_SUFFIX);
        }

        /// <summary>
        /// Splits the symbols into consecutive batches so each request stays near the entitlement
        /// limit taken from the connect response. Each symbol's cost is added before the
        /// comparison, so the symbol that reaches the limit still goes into the current batch.
        /// Example: with a limit of 10, three types and five plain symbols, the running count is 3,
        /// 6, 9, 12. At 12, symbols 0 to 3 form the first request and the count restarts. Symbol 4
        /// is then sent alone as the final batch. Symbol order is kept across batches.
        /// </summary>
        private List<SubscribeRequest> PrepareRequests(string[] symbols, MarketdataType[] types, SubscriptionOptions options, ActionType action) {
            int numberOfApproximateEntitlements = 0;
            // This is the index of the last symbol already placed in a batch, not a count of
            // entitlements. Starting at -1 makes the first slice begin at index 0.
            int numberOfEntitlementsSentOnLastRequest = -1;
            // A single ORDERBOOK entry anywhere in types makes every consolidated symbol pay the
            // higher cost for all of its types, not only the orderbook one.
            Boolean isOrderbookSubscription = Array.IndexOf(types, MarketdataType.ORDERBOOK) >= 0;

            List<SubscribeRequest> result = new List<SubscribeRequest>();
            for (int i = 0; i < symbols.Length; i++) {
                numberOfApproximateEntitlements = GetUpdatedNumberOfEntitlements(types.Length, numberOfApproximateEntitlements, symbols[i], isOrderbookSubscription);
                // Until Open or a reconnect stores a limit, the value is 0, so every symbol passes
                // this test and gets its own request. The last-index check flushes the remaining
                // symbols even when they are under the limit.
                if (numberOfApproximateEntitlements >= maxEntitlementsPerSubscription || i == symbols.Length - 1) {
                    // The slice runs from the previous cut plus one through i inclusive. For
                    // example, a cut at -1 and i = 3 copies four symbols.
                    String[] symbols_sub = new String[i - numberOfEntitlementsSentOnLastRequest];
                    Array.Copy(symbols, numberOfEntitlementsSentOnLastRequest + 1, symbols_sub, 0, i - numberOfEntitlementsSentOnLastRequest);
                    result.Add(BuildRequest(symbols_sub, types, options, action));
                    numberOfEntitlementsSentOnLastRequest = i;
                    numberOfApproximateEntitlements = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// With null options, the request keeps its own defaults for conflation, heavy initial load
        /// and interval period.
        /// </summary>
        private SubscribeRequest BuildRequest(String[] symbols, MarketdataType[] types, SubscriptionOptions options, ActionType actionType) {
            SubscribeRequest request = new SubscribeRequest();
            request.Action = actionType;
            request.Symbols = symbols;
            request.Types = types;
            request.Mimetype = format;
            if (options != null) {
                request.Conflation = options.Conflation;
                request.SkipHeavyInitialLoad = options.SkipHeavyInitialLoad;
                request.IntervalPeriod = options.IntervalPeriod;
            }
            return request;
        }

        /// <summary>
        /// Unsubscribes synchronously from the SPSTREAM.
        /// Calls the on subscribed and on ctrl message for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        public UnsubscribeResponse Unsubscribe(String[] symbols, MarketdataType[] types)
        {
            return Unsubscribe(symbols, types, DEFAULT_SUBSCRIPTION_OPTIONS);
        }

        /// <summary>
        /// Unsubscribes asynchronously from the SPSTREAM.
        /// Calls the on subscribed and on ctrl message for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        public Task<UnsubscribeResponse> UnsubscribeAsync(String[] symbols, MarketdataType[] types)
        {
            return UnsubscribeAsync(symbols, types, DEFAULT_SUBSCRIPTION_OPTIONS);
        }

        /// <summary>
        /// Unsubscribes synchronously from the SPSTREAM.
        /// Calls the on subscribed and on ctrl message for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        /// <param name="options">options for the subscription like conflation</param>
        public UnsubscribeResponse Unsubscribe(String[] symbols, MarketdataType[] types, SubscriptionOptions options)
        {
            if (symbols == null)
            {
                throw new ArgumentException("Symbols cannot be null");
            }
            if (symbols.Length == 0)
            {
                throw new ArgumentException("Symbols cannot be empty");
            }
            if (types == null)
            {
                throw new ArgumentException("Types cannot be null");
            }
            if (types.Length == 0)
            {
                throw new ArgumentException("Types cannot be empty");
            }
            // Same rule as Subscribe: the shared tracker is locked for the whole call and
            // replaced, not emptied, after the result is taken.
            lock (unsubscribeMessageTracker) // one call's responses at a time in the shared tracker
            try
            {
                List<SubscribeRequest> requests = PrepareRequests(symbols, types, options, ActionType.UNSUBSCRIBE);
                foreach (SubscribeRequest request in requests) {
                    unsubscribeMessageTracker.CombineResponse((UnsubscribeResponse) stream.Send(request));
                }
                return unsubscribeMessageTracker.getCombinedResponse();
            }
            finally
            {
                unsubscribeMessageTracker.clean();
            }
        }

        /// <summary>
        /// Unsubscribes asynchronously from the SPSTREAM.
        /// Calls the on subscribed and on ctrl message for each acknowledgment sent from the server.
        /// </summary>
        /// <param name="symbols">symbols to subscribe to</param>
        /// <param name="types">the marketdata type to use for each symbol</param>
        /// <param name="options">options for the subscription like conflation</param>
        public Task<UnsubscribeResponse> UnsubscribeAsync(String[] symbols, MarketdataType[] types, SubscriptionOptions options)
        {
            if (symbols == null)
            {
                throw new ArgumentException("Symbols cannot be null");
            }
            if (symbols.Length == 0)
            {
                throw new ArgumentException("Symbols cannot be empty");
            }
            if (types == null)
            {
                throw new ArgumentException("Types cannot be null");
            }
            if (types.Length == 0)
            {
                throw new ArgumentException("Types cannot be empty");
            }
            List<SubscribeRequest> requests = PrepareRequests(symbols, types, options, ActionType.UNSUBSCRIBE);
            return Task<UnsubscribeResponse>.Factory.StartNew(() =>
            {
                try
                {
                    // Per-call tracker, as in SubscribeAsync, so no lock is needed.
                    UnsubscribeMessageTracker unsubscribeMessageTracker = new UnsubscribeMessageTracker();
                    List<Task<UnsubscribeResponse>> subscribeTasks = new List<Task<UnsubscribeResponse>>();
                    foreach (SubscribeRequest request in requests) {
                        subscribeTasks.Add(stream.SendAsync<UnsubscribeResponse>(request));
                    }
                    // A single faulted send aborts the whole call; responses from the other
                    // batches are not returned.
                    Task.WaitAll(subscribeTasks.ToArray());

                    foreach (Task<UnsubscribeResponse> subscribeTask in subscribeTasks)
                    {
                        unsubscribeMessageTracker.CombineResponse(subscribeTask.Result);
                    }
                    return unsubscribeMessageTracker.getCombinedResponse();
                }
                catch (AggregateException ex)
                {
                    throw ex.InnerException;
                }
            });
        }

        /// <summary>
        /// Sends a request to the streaming server to send the current session statistics.
        /// This method is called synchronously.
        /// </summary>
        /// <returns>a response containing the current state of the session statistics.</returns>
        public StatsResponse GetSessionStats() {
            StatsMessage statsMessage = new StatsMessage();
            return (StatsResponse) stream.Send(statsMessage);
        }

        /// <summary>
        /// Sends a request to the streaming server to send the current session statistics.
        /// This method is called asynchronously.
        /// </summary>
        /// <returns>a task containing the response with the session statistics.</returns>
        public Task<StatsResponse> GetSessionStatsAsync() {
            StatsMessage statsMessage = new StatsMessage();
            // Returns the stream's task directly, so faults surface as the stream produces them
            // instead of being unwrapped as in the other async methods.
            return stream.SendAsync<StatsResponse>(statsMessage);
        }

        /// <summary>
        /// Retrieves the number of messages currently in the queue. The number of messages in the queue will always
        /// be zero for synchronous message processing since messages are processed as they are received, and not
        /// stored in a queue. Returns -1 if the message processor does not provide queue metrics.
        /// </summary>
        /// <returns>int</returns>
        public int GetMessageQueueSize() {
            // A processor that does not implement the metrics interface yields -1.
            if (messageProcessor is IMessageProcessingMetrics) {
                return ((IMessageProcessingMetrics) messageProcessor).GetMessageQueueSize();
            }
            return -1;
        }

        /// <summary>
        /// Closes the websocket
        /// </summary>
        public void Close()
        {
            stream.Close();
            messageProcessor.Stop();
        }


        // called manually if we want to reconnect
        public void performReconnect(string reason = "") {
            // The stream and processor are shut down only when the stream is not already CLOSED. A
            // reopen is then attempted in every case.
            if(!State.Equals(STATE.CLOSED)) {
                this.stream.Close(); // though make sure to close it down if not currently
                this.messageProcessor.Stop();// closing it down if not CLOSED first
            }
            
            stream.tryReopen(reason);
        }

        /// <summary>
        /// Disposes of the underlying resources. Invokes the underlying close command.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        public bool isReconnect() {
            return stream.IsReconnect;
        }

        /// <summary>
        /// Written by Open and the reconnect path and read by subscribing threads, hence volatile.
        /// A value of 0 makes PrepareRequests send one symbol per request.
        /// </summary>
        private volatile int maxEntitlementsPerSubscription = 0; //will be cached after the connection has been established
        private readonly Stream stream;
        private readonly string format;
        private readonly SubscribeMessageTracker subscribeMessageTracker;
        private readonly UnsubscribeMessageTracker unsubscribeMessageTracker;
        private readonly MessageProcessor messageProcessor;
        private volatile OnMessage _onmessage;
        private volatile OnError _onerror;
        private volatile OnCtrlMessage _onctrlmessage;
        private volatile OnReconnect _onReconnect;

        /// <summary>
        /// Tracker for subscribe message responses.
        /// </summary>
        private class SubscribeMessageTracker
        {

            private SubscribeResponse combinedResponse;

            /// <summary>
            /// Constructs a SubscribeMessageTracker.
            /// </summary>
            public SubscribeMessageTracker()
            {
                combinedResponse = new SubscribeResponse();
                combinedResponse.Subscribed = new List<StreamEntitlement>();
                combinedResponse.InvalidSymbols = new List<string>();
                combinedResponse.RejectedSymbols = new List<string>();
            }

            /// <summary>
            /// Combines the symbols in the response provided with the existing combined
            /// response stored in this tracker.
            /// </summary>
            /// <param name="response"> the response to combine with the existing combined
            /// response</param>
            public void CombineResponse(SubscribeResponse response)
            {
                // A null response is skipped entirely. If every batch returns null, the combined
                // response keeps Code 0.
                if (response != null)
                {
                    // Code 0 marks a tracker that has not combined anything yet. Once a non-OK
                    // code is stored, later responses no longer overwrite Code or Reason. The
                    // combined result therefore reports the first failure even if later batches
                    // succeed.
                    if (combinedResponse.Code == 0 || combinedResponse.Code == ResponseCodes.OK_CODE) // a failed request's code stays
                    {
                        combinedResponse.Code = response.Code;
                        combinedResponse.Reason = response.Reason;
                    }
                    // Symbol lists are only taken from OK responses. A failed batch contributes
                    // its code but none of its symbols.
                    if (response.Code == ResponseCodes.OK_CODE)
                    {
                        if (response.Subscribed != null)
                        {
                            // Symbols are unescaped in place on the incoming response before being
                            // copied, so the response object passed in is changed as well.
                            // Regex.Unescape throws on an escape sequence it cannot parse.
                            // Rejected symbols below are copied without unescaping.
                            for (int i = 0; i < response.Subscribed.Count;i ++) {
                                response.Subscribed[i].Symbol = Regex.Unescape(response.Subscribed[i].Symbol);
                            }
                            combinedResponse.Subscribed.AddRange(response.Subscribed);
                        }
                        if (response.InvalidSymbols != null)
                        {
                            for (int i = 0; i < response.InvalidSymbols.Count;i ++) {
                                response.InvalidSymbols[i] = Regex.Unescape(response.InvalidSymbols[i]);
                            }
                            combinedResponse.InvalidSymbols.AddRange(response.InvalidSymbols);
                        }
                        if (response.RejectedSymbols != null)
                        {
                            combinedResponse.RejectedSymbols.AddRange(response.RejectedSymbols);
                        }
                    }
                }
            }

            /// <summary>
            /// Resets the combined response store in this tracker.
            /// </summary>
            public void clean()
            {
                // A new object is built rather than clearing the lists, because the previous
                // combined response has already been handed to a caller and must stay intact.
                combinedResponse = new SubscribeResponse();
                combinedResponse.Subscribed = new List<StreamEntitlement>();
                combinedResponse.InvalidSymbols = new List<string>();
                combinedResponse.RejectedSymbols = new List<string>();
            }

            /// <summary>
            /// Retrieves the combined response stored in this tracker.
            /// </summary>
            /// <returns>SubscribeResponse</returns>
            public SubscribeResponse getCombinedResponse()
            {
                return combinedResponse;
            }
        }

        /// <summary>
        /// Tracker for unsubscribe message responses.
        /// </summary>
        private class UnsubscribeMessageTracker
        {

            private UnsubscribeResponse combinedResponse;

            /// <summary>
            /// Constructs a UnsubscribeMessageTracker.
            /// </summary>
            public UnsubscribeMessageTracker()
            {
                combinedResponse = new UnsubscribeResponse();
                combinedResponse.Unsubscribed = new List<StreamEntitlement>();
            }

            /// <summary>
            /// Combines the symbols in the response provided with the existing combined
            /// response stored in this tracker.
            /// </summary>
            /// <param name="response">the response to combine with the existing combined
            /// response</param>
            public void CombineResponse(UnsubscribeResponse response)
            {
                if (response != null)
                {
                    // Same rule as the subscribe tracker: the first non-OK code and reason are
                    // kept, and only OK responses add entitlements.
                    if (combinedResponse.Code == 0 || combinedResponse.Code == ResponseCodes.OK_CODE) // a failed request's code stays
                    {
                        combinedResponse.Code = response.Code;
                        combinedResponse.Reason = response.Reason;
                    }
                    if (response.Code == ResponseCodes.OK_CODE)
                    {
                        if (response.Unsubscribed != null)
                        {
                            combinedResponse.Unsubscribed.AddRange(response.Unsubscribed);
                        }
                    }
                }
            }

            /// <summary>
            /// Resets the combined response store in this tracker.
            /// </summary>
            public void clean()
            {
                // Replaced rather than cleared so that a response already returned to a caller
                // stays intact.
                combinedResponse = new UnsubscribeResponse();
                combinedResponse.Unsubscribed = new List<StreamEntitlement>();
            }

            /// <summary>
            /// Retrieves the combined response stored in this via.
            /// </summary>
            /// <returns>UnsubscribeResponse</returns>
            public UnsubscribeResponse getCombinedResponse()
            {
                return combinedResponse;
            }
        }
    }
}
