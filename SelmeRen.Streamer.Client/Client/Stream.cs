/*
 * Runs one client streaming session: it authenticates, opens the transport with protocol headers,
 * waits for the server's connect response, then turns incoming text or binary frames into stream
 * messages. Each message goes to an internal handler picked by its exact type or to the user
 * callbacks. Requests go through a request handler chosen by whether the transport is binary, and
 * their responses come back through HandleResponse. Every state change passes through the State
 * setter, which reports it to OnStateChange. Transport errors close the stream and may start
 * tryReopen, which retries Reopen with the previous tracking id. Open must run before Send, Reopen
 * or isServerUp, since it sets the token, uri and frame wiring they rely on.
 */
using System;
using System.Collections.Generic;
using SelmeRen.Streamer.SMessage;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Client.Atmosphere;
using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Client.Qitch;
using SelmeRen.Streamer.Client.Request;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Client.Util;
using System.Collections.Concurrent;
using System.Threading;
using SelmeRen.Streamer.Message.Control;
using System.Text;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Logging;
using System.Net;

namespace SelmeRen.Streamer.Client
{
    /// <summary>
    /// Transport callbacks arrive on transport threads while callers use Open, Send and Close on
    /// their own threads, which is why most mutable fields are volatile or updated with
    /// Interlocked.
    /// </summary>
    internal class Stream
    {
        private delegate void HandleMessage(StreamMessage msg);
        private delegate void OnBytesFrame(byte[] bytes);
        private delegate void OnTextFrame(char[] text);

        private static readonly Logger log = LoggerFactory.Get(typeof(Stream));

        private readonly ITransport transport;
        private readonly int? conflation_ms;
        private readonly bool? rejectExcessiveConnection;
        /// <summary>
        /// Supplies a new request id for each SendAsync call.
        /// </summary>
        private readonly UShortId requestids = new UShortId();
        private readonly AuthService auth;
        private readonly AtmosphereFrameDecoder framedecoder;
        private readonly QitchDecoder binaryDecoder;
        /// <summary>
        /// A single instance is reused for every incoming text frame and overwritten by Set each
        /// time, so it holds only the frame being decoded.
        /// </summary>
        private readonly SMessage.SMessage __rx_smessagebuffer;

        public interface PayloadDecoder
        {
            StreamMessage Decode(SMessage.SMessage container);
        }

        public interface PayloadEncoder
        {
            SMessage.SMessage Encode(StreamMessage payload);
        }

        private readonly PayloadDecoder decoder;
        /// <summary>
        /// Filled only in the constructor and only read afterwards through TryGetValue. Lookup uses
        /// the exact runtime type, so a subclass of a registered type does not reach that type's
        /// handler.
        /// </summary>
        private readonly Dictionary<Type, HandleMessage> messagehandlers;
        private readonly string format;

        /// <summary>
        /// Manual-reset events: once set they stay signalled until Reset. Open and Reopen reset
        /// them before each transport.Open so a signal from an earlier connection is not taken as
        /// the answer.
        /// </summary>
        private readonly EventWaitHandle connectreceived = new EventWaitHandle(false, EventResetMode.ManualReset);
        private readonly EventWaitHandle reconnectreceived = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// These start as the Initial handlers, which take the first frame of a connection as the
        /// tracking id message and then swap themselves for the Data handlers. Reopen restores the
        /// Initial handlers for each new connection.
        /// </summary>
        private volatile OnTextFrame ontextframe;
        private volatile OnBytesFrame onbytesframe;
        private volatile Factory<PayloadEncoder> encoderfactory;

        private volatile bool _isReconnect;
        private volatile bool _isAlwaysReconnect;
        private volatile int _reconnectMaxAttempts;
        private int  _reconnectTimeout;
        private volatile int _connecttimeout;
        private volatile int _responsetimeout;
        private volatile bool _receiveAllMissedData;
        private volatile bool _receiveLatestMissedData;
        private volatile string _connectionFrom;
        private volatile int _intervalPeriod;
        private volatile bool _userSymbology;
        private volatile string _entMax;
        private volatile OnStreamMessage _onmessage;
        private volatile OnStreamError _onerror;
        private volatile OnStreamMessage _onctrlmessage;
        private volatile OnStreamReconnect _onStreamReconnect;
        private volatile AuthToken authtoken;
        private volatile String previousTrackingId;
        private volatile ConnectResponse connectresponse;
        private volatile ReconnectResponse reconnectResponse;
        /// <summary>
        /// Recreated on every Open and Reopen, so locate codes learned on one connection are never
        /// applied on the next.
        /// </summary>
        private volatile ConcurrentDictionary<int, string> symbols;
        private volatile LocateCodeInjector injector;
        private volatile RequestHandler requestHandler;
        /// <summary>
        /// Starts at the protocol's initial value. SaveTrackingId replaces it with the id from the
        /// first frame, ResetTrackingId restores it, and a successful Reopen sets it from the
        /// transport.
        /// </summary>
        private volatile String trackingid = AtmosphereProtocol.INITIAL_TRACKINGID;
        private String uri;
        /// <summary>
        /// Zero until a connect or reconnect response arrives, and DoFlowControl does nothing while
        /// it is below 1, so no flow messages are sent before the server states an interval.
        /// </summary>
        private volatile int checkinterval;
        /// <summary>
        /// A 64-bit value written and read through Interlocked, so the thread-pool flow sender
        /// never sees a torn value from the receive thread.
        /// </summary>
        private long lastreceived;
        /// <summary>
        /// Used as a 0/1 gate by SendFlowMessageAsync so that at most one flow message is queued at
        /// a time.
        /// </summary>
        private volatile int sendflowmessageinprogress;

        private object stateLock = new object();
        private volatile STATE _state;

        internal Stream(ITransport transport, string format, int? conflation_ms, bool? rejectExcessiveConnection, int buffersize, AuthService auth, Factory<PayloadDecoder> decoderfactory, Factory<PayloadEncoder> encoderfactory)
        {
            // Each required dependency is checked before anything is built. The
            // ArgumentNullException carries no parameter name, so the stack trace is the only clue
            // to which argument was null.
            if (transport == null)
                throw new ArgumentNullException();
            if (auth == null)
                throw new ArgumentNullException();
            if (decoderfactory == null)
                throw new ArgumentNullException();
            if (encoderfactory == null)
                throw new ArgumentNullException();
            if (format == null)
                throw new ArgumentNullException();

            this.transport = transport;
            this.conflation_ms = conflation_ms;
            this.rejectExcessiveConnection = rejectExcessiveConnection;
            this.auth = auth;
            this.framedecoder = new AtmosphereFrameDecoder();
            this.binaryDecoder = new QitchDecoder(buffersize);
            this.__rx_smessagebuffer = new SMessage.SMessage();
            this.decoder = decoderfactory();
            // encoderfactory has to be assigned before ResponseTimeout is set below, because that
            // setter builds a TextRequestHandler from it for non-binary transports.
            this.encoderfactory = encoderfactory;
            this.format = format;

            this.messagehandlers = new Dictionary<Type, HandleMessage>();
            // Responses to client requests all go to HandleResponse, which passes them to the
            // request handler. Connect, reconnect, heartbeat and close messages change the
            // stream's own state instead.
            messagehandlers[typeof(ConnectResponse)] = (StreamMessage m) => HandleConnectResponse((ConnectResponse)m);
            messagehandlers[typeof(ReconnectResponse)] = (StreamMessage m) => handleReconnectionMessage((ReconnectResponse)m);
            messagehandlers[typeof(Heartbeat)] = (StreamMessage m) => HandleHeartbeat((Heartbeat)m);
            messagehandlers[typeof(SubscribeResponse)] = (StreamMessage m) => HandleResponse((ResponseMessage)m);
            messagehandlers[typeof(UnsubscribeResponse)] = (StreamMessage m) => HandleResponse((ResponseMessage)m);
            messagehandlers[typeof(ConnectionClose)] = (StreamMessage m) => HandleConnectionCloseMessage((ConnectionClose)m);
            messagehandlers[typeof(StatsResponse)] = (StreamMessage m) => HandleResponse((ResponseMessage)m);
            messagehandlers[typeof(ExchangeSubscribeResponse)] = (StreamMessage m) => HandleResponse((ExchangeSubscribeResponse)m);
            messagehandlers[typeof(ExchangeUnsubscribeResponse)] = (StreamMessage m) => HandleResponse((ExchangeUnsubscribeResponse)m);
	        messagehandlers[typeof(AlertSubUnsubResponse)] = (StreamMessage m) => HandleResponse((AlertSubUnsubResponse)m);
            messagehandlers[typeof(AuthTokenResponse)] = (StreamMessage m) => HandleResponse((AuthTokenResponse)m);

            ontextframe = OnInitialTextFrame;
            onbytesframe = OnInitialBytesFrame;
            // All timeouts are in milliseconds because they are passed to WaitOne and WaitAny: 15
            // s to connect, 15 s per request response, 5 s per reconnect attempt.
            ConnectTimeout = 15000;
            ResponseTimeout = 15000;
            ReconnectTimeout = 5000;
            ReconnectMaxAttempts = 3;
            IsReconnect = false;
            IsAlwaysReconnect = false;
            ReceiveAllMissedData = false;
            ReceiveLatestMissedData = false;
            ConnectionFrom = "external";
            IntervalPeriod = 60000;
            UserSymbology = false;
            EntMax = null;

            // Called again even though the ResponseTimeout setter above already built a handler;
            // the second call replaces that handler with an equivalent one.
            InitializeRequestHandler();
        }

        #region Properties

        public bool IsReconnect
        {
            get
            {
                return _isReconnect;
            }
            set
            {
                _isReconnect = value;
            }
        }

        public bool IsAlwaysReconnect
        {
            get
            {
                return _isAlwaysReconnect;
            }
            set
            {
                _isAlwaysReconnect = value;
            }
        }

        public int ReconnectMaxAttempts
        {
            get
            {
                return _reconnectMaxAttempts;
            }
            set
            {
                _reconnectMaxAttempts = value;
            }
        }

        public int ReconnectTimeout
        {
            get
            {
                return _reconnectTimeout;
            }
            set
            {
                _reconnectTimeout = value;
            }
        }

        public int ConnectTimeout
        {
            get
            {
                return _connecttimeout;
            }
            set
            {
                _connecttimeout = value;
            }
        }

        public int ResponseTimeout
        {
            get
            {
                return _responsetimeout;
            }
            set
            {
                _responsetimeout = value;
                // A new request handler replaces the current one so the new timeout takes effect.
                // Later requests and all routed responses use the replacement.
                InitializeRequestHandler();
            }
        }

        public bool ReceiveAllMissedData
        {
            get
            {
                return _receiveAllMissedData;
            }
            set
            {
                _receiveAllMissedData = value;
            }
        }

        public bool ReceiveLatestMissedData
        {
            get
            {
                return _receiveLatestMissedData;
            }
            set
            {
                _receiveLatestMissedData = value;
            }
        }

        public string ConnectionFrom
        {
            get
            {
                return _connectionFrom;
            }
            set
            {
                _connectionFrom = value;
            }
        }

        public int IntervalPeriod
        {
            get
            {
                return _intervalPeriod;
            }
            set
            {
                _intervalPeriod = value;
            }
        }

        public bool UserSymbology
        {
            get
            {
                return _userSymbology;
            }
            set
            {
                _userSymbology = value;
            }
        }

        public string EntMax
        {
            get
            {
                return _entMax;
            }
            set
            {
                _entMax = value;
            }
        }

        public OnStreamMessage OnMessage
        {
            get
            {
                return _onmessage;
            }
            set
            {
                _onmessage = value;
            }
        }

        public OnStreamError OnError
        {
            get
            {
                return _onerror;
            }
            set
            {
                _onerror = value;
            }
        }

        /// <summary>
        /// Settable from outside but readable only inside the class, where the State setter invokes
        /// it.
        /// </summary>
        public OnStateChange OnStateChange { private get; set; }

        public OnStreamMessage OnCtrlMessage
        {
            get
            {
                return _onctrlmessage;
            }
            set
            {
                _onctrlmessage = value;
            }
        }

        public OnStreamReconnect onStreamReconnect
        {
            get
            {
                return _onStreamReconnect;
            }
            set
            {
                _onStreamReconnect = value;
            }
        }


        #endregion

        /// <summary>
        /// Blocks until the server's connect response arrives or ConnectTimeout passes. A response
        /// with an error code is still returned, after HandleConnectResponse has closed the stream,
        /// so callers must check its Code.
        /// </summary>
        public ConnectResponse Open(string uri, AuthCredentials credentials)
        {
            State = STATE.OPENING;

            log.Debug("Authenticate using {0}", credentials != null ? credentials.GetType().Name : null);
            // Authentication comes first because initializeHeaders copies the resulting token into
            // the connection headers.
            authtoken = Authenticate(credentials);
            log.Debug("Authenticated token {0}", authtoken != null ? authtoken.GetType().Name : null);

            // Callbacks are wired before transport.Open so the first frame, which carries the
            // tracking id, cannot arrive before a handler is in place.
            transport.OnText = new TextWhitespacePaddingRemover(OnTransportText).OnText;
            transport.OnBytes = new ByteWhitespacePaddingRemover(OnTransportBytes).OnBytes;
            transport.OnError = OnTransportError;
            transport.OnEndOfStream = OnTransportEndOfStream;

            symbols = new ConcurrentDictionary<int, string>();
            injector = new LocateCodeInjector(symbols);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            initializeHeaders(headers);

            connectreceived.Reset();

            this.uri = uri;
            transport.Open(this.uri, headers);

            // HandleConnectResponse sets connectreceived on the transport thread. On timeout the
            // stream is closed, or marked BROKEN if closing throws, and the caller gets a
            // TimeoutException.
            if (!connectreceived.WaitOne(ConnectTimeout))
            {
                try
                {
                    Close();
                }
                catch (Exception e)
                {
                    log.Debug(e, "Problem closing stream after protocol timeout");
                    State = STATE.BROKEN;
                }

                throw new TimeoutException("No connect response received within timeout");
            }

            // Exchange returns the stored response and clears the field in one step, so a later
            // Open or Reopen cannot return this response a second time.
            return Interlocked.Exchange(ref connectresponse, null);
        }

        /// <summary>
        /// Opens a fresh transport connection to the uri stored by Open and reuses the token from
        /// that call without authenticating again. Only a CLOSED or BROKEN stream may be reopened.
        /// </summary>
        public ConnectResponse Reopen()
        {

            // The Initial frame handlers are restored so the new connection's first frame is read
            // as its tracking id message, not as data.
            ontextframe = new OnTextFrame(OnInitialTextFrame);
            onbytesframe = new OnBytesFrame(OnInitialBytesFrame);

            if(!State.Equals(STATE.CLOSED) 
               && !State.Equals(STATE.BROKEN))
            {
                throw new StreamException("Cannot reopen stream in {0} state, Valid reopen states are {1}, {2}",
                                          State, STATE.CLOSED, STATE.BROKEN);
            }

            State = STATE.REOPENING;

            log.Debug("Authenticated token {0}", authtoken != null ? authtoken.GetType().Name : null);

            transport.OnText = new TextWhitespacePaddingRemover(OnTransportText).OnText;
            transport.OnBytes = new ByteWhitespacePaddingRemover(OnTransportBytes).OnBytes;
            transport.OnError = OnTransportError;
            transport.OnEndOfStream = OnTransportEndOfStream;

            symbols = new ConcurrentDictionary<int, string>();
            injector = new LocateCodeInjector(symbols);

            Dictionary<string, string> headers = new Dictionary<string, string>();
            initializeHeaders(headers);

            // Both events are reset because the server may answer with either a reconnect response
            // or a plain connect response.
            reconnectreceived.Reset();
            connectreceived.Reset();

            transport.Open(uri, headers);

            // WaitAny returns the index of the signalled handle: 0 for reconnectreceived, 1 for
            // connectreceived, or WaitTimeout after ReconnectTimeout milliseconds. For example, if
            // only a ConnectResponse arrives it returns 1, and the connect response is handed
            // back.
            int received = WaitHandle.WaitAny(new WaitHandle[] { reconnectreceived, connectreceived }, ReconnectTimeout);
            if (received == WaitHandle.WaitTimeout)
            {
                log.Debug("Reconnect timeout reached.");

                try
                {
                    Close();
                }
                catch (Exception e)
                {
                    log.Debug(e, "Problem closing stream after protocol timeout");
                    State = STATE.BROKEN;
                }

                throw new TransportException("Error reopening connection. Closing");
            }

            // The tracking id comes from the transport here rather than from the frame handlers.
            trackingid = transport.getAtmosphereTrackingId();
            return received == 0 ? Interlocked.Exchange(ref reconnectResponse, null) : Interlocked.Exchange(ref connectresponse, null);
        }

        /// <summary>
        /// Builds the headers sent on Open and Reopen. Optional values are added only when set, and
        /// bool values go out through ToString as "True" or "False".
        /// </summary>
        private void initializeHeaders(Dictionary<string, string> headers)
        {

            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_VERSION, StreamerProtocol.VERSION);
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_LIBRARY, StreamerProtocol.LIBRARY);
            // The nullable ToString gives the plain number, for example 250 becomes "250". When
            // the value is null the header is omitted, not sent empty.
            if (conflation_ms != null)
                headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_CONFLATION, conflation_ms.ToString());
            if (rejectExcessiveConnection != null)
                headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_REJECT, rejectExcessiveConnection.ToString());

            // Depends on authtoken already being assigned, which Open does before calling this
            // method and Reopen inherits from Open.
            RequestHandler.AddAuthHeader(headers, authtoken);

            headers.Add(AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_FRAMEWORK, AtmosphereProtocol.VERSIONS);
            headers.Add(AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRANSPORT, AtmosphereTransportName(transport));
            headers.Add(AtmosphereProtocol.HTTP_HEADER.X_ATMO_PROTOCOL, "true");
            // Carries the initial tracking id on the first Open, and again on reconnects because
            // ResetTrackingId runs before them.
            headers.Add(AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRACKING_ID, trackingid);

            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_FORMAT, format);
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_ISRECONNECT, _isReconnect.ToString());
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_ISALWAYSREOPEN, _isAlwaysReconnect.ToString());
            // Set only by ResetTrackingId, so the header appears only on connections made after a
            // reconnect has started.
            if(previousTrackingId != null)
            {
                headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_PREVIOUS_CONNECTION_ID, previousTrackingId);
            }

            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_RECEIVE_ALL_MISSED_DATA, _receiveAllMissedData.ToString());
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_RECEIVE_LATEST_MISSED_DATA, _receiveLatestMissedData.ToString());
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_CONNECTION_FROM, _connectionFrom);
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_INTERVAL_PERIOD, _intervalPeriod.ToString());
            headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_USER_SYMBOLOGY, _userSymbology.ToString());
            if(_entMax != null)
            {
                headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_ENT_MAX, _entMax.ToString());
            }
        }

        private void InitializeRequestHandler()
        {
            // Binary transports get a BinaryRequestHandler; text transports get a
            // TextRequestHandler that encodes requests with the encoder factory.
            if (transport.IsBinary())
            {
                requestHandler = new BinaryRequestHandler(ResponseTimeout, transport);
            }
            else
            {
                requestHandler = new TextRequestHandler(ResponseTimeout, transport, encoderfactory);
            }
        }

        /// <summary>
        /// Chooses the token by the credentials' runtime type. Only end-user credentials call the
        /// auth service; the other types are wrapped locally. A null or unrecognised credential
        /// object matches no branch and ends in ArgumentException.
        /// </summary>
        private AuthToken Authenticate(AuthCredentials credentials)
        {
            if (credentials is EnduserCredentials)
            {
                EnduserCredentials euc = (EnduserCredentials)credentials;
                return auth.Authenticate(euc);
            }

            if (credentials is WebmasterCredentials)
            {
                WebmasterCredentials wmc = (WebmasterCredentials)credentials;
                return new Wmid(wmc.Wmid);
            }

            if (credentials is SidCredentials)
            {
                SidCredentials sidc = (SidCredentials)credentials;
                return new Auth.Sid(sidc.Sid);
            }

            if (credentials is TokenCredentials)
            {
                TokenCredentials tc = (TokenCredentials)credentials;
                return new Token(tc.Token, tc.Wmid);
            }

            if (credentials is OAuthTokenCredentials)
            {
                OAuthTokenCredentials oAuth = (OAuthTokenCredentials)credentials;
                return new OAuthToken(oAuth.Token);
            }

            throw new ArgumentException("Unsupported credential type");
        }

        private void OnTransportText(char[] text)
        {
            // The frame decoder returns null when the text holds no complete frame, and nothing is
            // dispatched in that case.
            List<char[]> frames = framedecoder.Decode(text, 0);
            if (frames == null)
            {
                return;
            }

            foreach (char[] frame in frames)
            {
                // ontextframe is read again on each pass, so once the first frame swaps in
                // OnDataTextFrame, the frames after it in the same batch are already treated as
                // data.
                ontextframe(frame);
            }
        }

        private void OnInitialTextFrame(char[] text)
        {
            SaveTrackingId(text);
            ontextframe = OnDataTextFrame;
        }

        private void SaveTrackingId(char[] text)
        {
            string newid = AtmosphereProtocolMessage.TrackingId(text);
            log.Debug("Received atmosphere protocol message, tracking id '{0}'", newid);
            trackingid = newid;
        }

        private void ResetTrackingId()
        {
            previousTrackingId = trackingid;
            trackingid = AtmosphereProtocol.INITIAL_TRACKINGID;
            log.Debug("Updating tracking id from: {0} -> {1}", previousTrackingId, trackingid);
        }

        private void OnDataTextFrame(char[] text)
        {
            __rx_smessagebuffer.Set(text);
            // Flow control uses the frame's sequence number before decoding, so the server is
            // acknowledged even if decoding or dispatch fails afterwards.
            DoFlowControl(__rx_smessagebuffer.SequenceNumber.Value);
            StreamMessage message = decoder.Decode(__rx_smessagebuffer);
            this.OnStreamMessage(message);
        }

        private void OnTransportBytes(byte[] bytes)
        {
            onbytesframe(bytes);
        }

        private void OnInitialBytesFrame(byte[] bytes)
        {
            // The first binary frame is read as UTF-8 text because the tracking id message is
            // textual on both transports.
            char[] text = System.Text.Encoding.UTF8.GetChars(bytes);
            SaveTrackingId(text);
            onbytesframe = OnDataBytesFrame;
        }

        private void OnDataBytesFrame(byte[] bytes)
        {
            // Returns null when the bytes do not yet complete a message, and the method then waits
            // for more data.
            List<IWrappedMessage> qitchmessages = binaryDecoder.Decode(bytes);

            if (qitchmessages == null)
            {
                return;
            }

            //expand all messageblocks
            List<IWrappedMessage> wrappedmsgs = new List<IWrappedMessage>();
            // First pass: message blocks are flattened into their inner messages, and flow control
            // runs once per top-level message using the block's own sequence number. All flow
            // control for a frame happens before any message in it is dispatched.
            foreach (IWrappedMessage qitchmessage in qitchmessages)
            {
                if (qitchmessage is MessageBlock)
                {
                    wrappedmsgs.AddRange(((MessageBlock)qitchmessage).Messages());
                    DoFlowControl(qitchmessage.Sequencenumber());
                    continue;
                }

                wrappedmsgs.Add(qitchmessage);
                DoFlowControl(qitchmessage.Sequencenumber());
            }


            //pass the message to event handler or executehandler
            foreach (IWrappedMessage qitchmessage in wrappedmsgs)
            {
                // Second pass: only binary messages whose decoded payload is a StreamMessage are
                // dispatched; everything else is logged and dropped.
                if (qitchmessage is BinaryMessage)
                {
                    object decodedpayload = ((BinaryMessage)qitchmessage).Decodedpayload();

                    if (decodedpayload is StreamMessage)
                    {
                        this.OnStreamMessage((StreamMessage)decodedpayload);
                        continue;
                    }

                    log.Warn("Skipping message with wrong payload");
                    continue;
                }

                log.Debug("Skipping message of type {0} ", qitchmessage.GetType());
                continue;
            }
        }

        private void OnStreamMessage(StreamMessage msg)
        {
            HandleMessage handler;
            // TryGetValue leaves handler null when the exact type has no entry, which sends the
            // message down the market-data path.
            messagehandlers.TryGetValue(msg.GetType(), out handler);
            if (handler == null)
            {
                // Locate codes are filled in only for binary transports, using the symbols map
                // that belongs to the current connection.
                if (msg is MarketdataMessage && transport.IsBinary())
                {
                    injector.InjectLocateCode((MarketdataMessage) msg);
                }

                log.Trace("Received MarketdataMessage: {0}", msg);
                // Control messages are held back from OnMessage here because the block below sends
                // every CtrlMessage to OnCtrlMessage, whether or not it also had a registered
                // handler.
                if (!(msg is CtrlMessage))
                    CallOnMessage(msg);
            }
            else
            {
                handler(msg);
            }

            if (msg is CtrlMessage)
            {
                log.Debug("Received CtrlMessage: {0}", msg);
                CallOnCtrlMessage((CtrlMessage)msg);
            }
        }

        private void HandleConnectResponse(ConnectResponse msg)
        {
            // The flow-control interval is stored before connectreceived is signalled, so data
            // arriving after Open returns is already acknowledged at the server's interval.
            this.checkinterval = msg.FlowControlCheckInterval;
            this.connectresponse = msg;
            log.Debug("Received connect response. Code(Reason)={0}({1}), Version={2}, FlowControlCheckInterval={3}, ServerInstance={4}, ConflationMs={5}, RejectExcessiveConnection={6}, MaxEntitlementsPerSubscription={7}",
                msg.Code, msg.Reason, msg.Version, msg.FlowControlCheckInterval, msg.ServerInstance, msg.ConflationMs, msg.RejectExcessiveConnection, msg.MaxEntitlementsPerSubscription);

            // An error code closes the stream, which ends in CLOSED, or BROKEN if closing throws.
            // An OK code moves it to OPEN.
            if (msg.Code != ResponseCodes.OK_CODE)
            {
                // if we get an error closing the socket after getting an error will put us into a bad state
                try
                {
                    Close();
                }
                catch (Exception e)
                {
                    log.Debug(e, "Problem closing stream after receiving negative connect response");
                    State = STATE.BROKEN;
                }
            }
            else
            {
                State = STATE.OPEN;
            }

            // Signalled in both cases so Open stops waiting and returns the response either way.
            connectreceived.Set();
        }

        private void HandleHeartbeat(Heartbeat msg)
        {
            log.Trace(msg.ToString());
        }

        private void HandleResponse(ResponseMessage msg)
        {
            requestHandler.HandleResponse(msg);
        }

        private void HandleConnectionCloseMessage(ConnectionClose msg)
        {
            // Only an abnormal close is reported to OnError; the stream is closed for every close
            // message.
            if (msg.Code != ResponseCodes.OK_CODE)
            {
                CallOnError(new StreamException("Server requested connection close. Reason {0} {1}", msg.Code, msg.Reason));
            }

            try
            {
                Close();
            }
            catch (Exception e)
            {
                log.Debug(e, "Problem closing stream after receiving connection close message");
            }
        }

        private void handleReconnectionMessage(ReconnectResponse msg)
        {
            this.checkinterval = msg.FlowControlCheckInterval;
            this.reconnectResponse = msg;

            log.Debug("Received re-connect response. Code(Reason)={0}({1}), Version={2}, FlowControlCheckInterval={3}, ServerInstance={4}, ConflationMs={5}, RejectExcessiveConnection={6}, MaxEntitlementsPerSubscription={7}, ResubscribedSymbols={8}, ResubscribedExchanges={9}",
                      msg.Code, msg.Reason, msg.Version, msg.FlowControlCheckInterval, msg.ServerInstance, msg.ConflationMs, msg.RejectExcessiveConnection, msg.MaxEntitlementsPerSubscription, (msg.Entitlements != null ? msg.Entitlements.Count : 0 ), (msg.ExchangeEntitlements != null ? msg.ExchangeEntitlements.Count : 0 ));

            // A too-slow response clears _isReconnect, which ends the tryReopen loop after this
            // attempt and keeps OnTransportError from starting another reconnect. The state is
            // also left unchanged.
            if (msg.Code == ResponseCodes.TOSLOW_CODE)
            {
                _isReconnect = false;
                log.Debug("Received a to slow connection response. Another reconnection won't be attempted");
            }
            else
            {
                if (State != STATE.OPEN)
                {
                    State = STATE.OPEN;
                }
            }
            // Set in both cases so Reopen stops waiting; Reopen and tryReopen then read the code
            // from the returned response.
            reconnectreceived.Set();
        }

        private void CallOnMessage(StreamMessage message)
        {
            // The callback is copied to a local so a concurrent change to OnMessage cannot swap or
            // clear it between the null check and the call.
            OnStreamMessage onmessage = this.OnMessage;
            if (onmessage == null)
            {
                return;
            }

            try
            {
                onmessage(message);
            }
            catch (Exception e)
            {
                log.Debug(e, "On stream message callback threw an exception");
                CallOnError(new StreamException("On stream message callback threw an exception", e));
            }
        }

        private void CallOnCtrlMessage(CtrlMessage message)
        {
            OnStreamMessage ctrlMessageHandler = this.OnCtrlMessage;
            if (ctrlMessageHandler == null)
            {
                return;
            }

            try
            {
                ctrlMessageHandler(message);
            }
            catch (Exception e)
            {
                log.Debug(e, "On ctrl message callback threw an exception");
                CallOnError(new StreamException("On stream message callback threw an exception", e));
            }
        }

        private void OnTransportError(Exception cause)
        {
            // The error is reported before the state turns BROKEN and the stream closes. tryReopen
            // runs only if Close succeeds, and a failed reconnect's StreamException is caught
            // below and only logged.
            CallOnError(cause);
            State = STATE.BROKEN;
            try
            {
                Close();
                tryReopen(cause.Message);
            }
            catch (Exception e)
            {
                log.Debug(e, "Problem closing stream after transport error");
            }
        }

        private void OnTransportEndOfStream()
        {
            try
            {
                Close();
            }
            catch (Exception e)
            {
                log.Debug(e, "Problem closing stream after end of transport");
            }
        }

        /// <summary>
        /// Never throws: a missing callback is skipped and an exception from the callback is
        /// logged, so callers on receive or error paths can use it freely.
        /// </summary>
        private void CallOnError(Exception e)
        {
            OnStreamError onerror = this.OnError;
            if (onerror == null)
            {
                return;
            }

            try
            {
                onerror(e);
            }
            catch (Exception oe)
            {
                log.Warn("On error callback threw an exception. Reason {0}: {1}", oe.GetType().Name, oe.Message);
                log.Debug(oe, "On error callback threw an exeption");
            }
        }

        /// <summary>
        /// Synchronous form of SendAsync. It waits on the task and rethrows the inner exception, so
        /// callers see the original exception type instead of AggregateException.
        /// </summary>
        public ResponseMessage Send(RequestMessage message)
        {
            try
            {
                System.Threading.Tasks.Task<ResponseMessage> task = this.SendAsync<ResponseMessage>(message);
                task.Wait();
                return task.Result;
            }
            catch (AggregateException e)
            {
                throw e.InnerException;
            }
        }

        public System.Threading.Tasks.Task<T> SendAsync<T>(RequestMessage message)
            where T : ResponseMessage
        {
            // Runs the blocking SendAndWait on a task so the caller is not held for up to
            // ResponseTimeout. The current token and tracking id are read when the task runs, not
            // when SendAsync is called.
            System.Threading.Tasks.Task<T> responsetask = System.Threading.Tasks.Task<T>.Factory.StartNew(() =>
            {
                ushort requestid = requestids.Next();
                try
                {
                    ResponseMessage response = requestHandler.SendAndWait(message, requestid, RequestHandler.GetRequestHeaders(authtoken, trackingid));
                    // A response of another type throws InvalidCastException here, which the catch
                    // reports to OnError before the task faults.
                    return (T)response;
                }
                catch (Exception e)
                {
                    log.Warn("Send failed. Reason {0}: {1}", e.GetType().Name, e.Message);
                    log.Debug(e, "Send failed");
                    CallOnError(e);
                    throw;
                }
            });
            return responsetask;
        }

        /// <summary>
        /// The state goes CLOSING, then always CLOSED through the finally block, even if
        /// transport.Close throws. That exception still reaches the caller, which is why internal
        /// callers wrap Close in try/catch.
        /// </summary>
        public void Close()
        {
            State = STATE.CLOSING;

            try
            {
                Dictionary<string, string> headers = new Dictionary<string, string>();
                RequestHandler.AddAuthHeader(headers, authtoken);
                headers.Add(AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRANSPORT, AtmosphereProtocol.TRANSPORT.CLOSE);
                headers.Add(AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRACKING_ID, trackingid);
                transport.Close(headers);
            }
            finally
            {
                State = STATE.CLOSED;
            }
        }

        /// <summary>
        /// Retries Reopen up to ReconnectMaxAttempts times while _isReconnect stays true, and calls
        /// OnStreamReconnect once a reconnect succeeds.
        /// </summary>
        public void tryReopen(String reason = "")
        {
            if (!_isReconnect)
            {
                log.Error(String.Format("isReconnect flag is set to {0}." +
                                        " Won't try reconnection", _isReconnect));
                return;
            }

            OnStreamReconnect reconnectCallBack = onStreamReconnect;

            int remainingAttempts = _reconnectMaxAttempts;

            // The current id becomes previousTrackingId for the X_STREAM_PREVIOUS_CONNECTION_ID
            // header, and each attempt starts from the initial id.
            ResetTrackingId();
            ConnectResponse reconnectResponse = null;

            try
            {
                while( remainingAttempts > 0 && _isReconnect)
                {
                    remainingAttempts--;
                    log.Debug("Attempting reconnect.");
                    try
                    {
                        reconnectResponse = Reopen();
                    }
                    catch (Exception e) when (remainingAttempts > 0)
                    {
                        log.Debug(e, "Reconnect attempt failed.");
                    }

                    //The only time a reconnect will not return an exception is if the server accepts the reconnection
                    if (reconnectResponse != null && reconnectResponse.Code == ResponseCodes.OK_CODE)
                    {
                        log.Debug("Successfully reconnected");
                        break;
                    }
                    Close(); // the next attempt reopens a closed stream
                }

                // Reached after a success, after every attempt returned a non-OK code, or after
                // _isReconnect was cleared. Only the success case fires the callback, and a
                // callback exception goes to OnError instead of propagating.
                if (reconnectResponse != null && reconnectResponse.Code == ResponseCodes.OK_CODE && reconnectCallBack != null)
                {
                    try
                    {
                        reconnectCallBack(reconnectResponse, reason);
                    }
                    catch (Exception cbe)
                    {
                        log.Error("OnStreamReconnect throw an exception.");
                        CallOnError(new HandlerInvocationException(cbe));
                    }
                }
            }
            catch (Exception e)
            {
                // On the last failed attempt, reconnection is turned off for later transport
                // errors, the stream is closed, and a StreamException carrying the cause's message
                // is thrown.
                log.Error("Unable to reconnect after {0} attempts.", _reconnectMaxAttempts);
                _isReconnect = false;
                Close();
                throw new StreamException("Unable to perform a reconnect. Reason:{0}", e.Message);
            }
        }

        /// <summary>
        /// Probes the server by issuing a GET to the uri saved by Open, with its "/stream/" segment
        /// replaced by "/ping/". It needs Open to have run first. It returns true only for an HTTP
        /// 200 answer.
        /// </summary>
        public bool isServerUp()
        {
            bool retValue = false;

            var pingUrl = new Uri(uri.Replace("/stream/", "/ping/"));

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(pingUrl);
            request.Method = "GET";
            request.KeepAlive = false;

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if(response.StatusCode == HttpStatusCode.OK)
                    {
                        retValue = true;
                    }
                    else
                    {
                        log.Error("Ping request to {0} failed with status code: {1}", pingUrl, response.StatusCode);
                    }

                    response.Close();
                }
            }
            catch (WebException e)
            {
                log.Error("Ping request to {0} failed: {1}", pingUrl, e.Message);
            }

            return retValue;
        }

        /// <summary>
        /// Maps the transport's runtime type to the atmosphere transport header value, or null for
        /// any other transport type.
        /// </summary>
        public static string AtmosphereTransportName(ITransport transport)
        {
            if (transport is HttpStreamingTransport)
            {
                return AtmosphereProtocol.TRANSPORT.STREAMING;
            }

            if (transport is WebSocketTransport)
            {
                return AtmosphereProtocol.TRANSPORT.WEBSOCKET;
            }

            return null;
        }

        /// <summary>
        /// Records every sequence number and asks for a flow message only when it is a multiple of
        /// checkinterval. For example, with an interval of 100, sequence 300 triggers a send and
        /// 301 does not. An interval below 1 turns flow control off.
        /// </summary>
        private void DoFlowControl(long seq)
        {
            if (checkinterval < 1)
            {
                return;
            }

            Interlocked.Exchange(ref lastreceived, seq);
            if (seq % checkinterval == 0)
            {
                SendFlowMessageAsync();
            }
        }

        private void SendFlowMessageAsync()
        {
            // CompareExchange moves the gate from 0 to 1 in one step. If it was already 1, a send
            // is queued and this request is dropped; the queued send reads the newest lastreceived
            // anyway.
            if (Interlocked.CompareExchange(ref sendflowmessageinprogress, 1, 0) == 1)
            {
                log.Debug("Skipping send flow message, one in progress");
                return;
            }

            ThreadPool.QueueUserWorkItem((object state) =>
            {
                try
                {
                    FlowMessage msg = new FlowMessage();
                    // Read when the work item runs, so it may hold a sequence later than the one
                    // that triggered the send.
                    msg.Sequence = Interlocked.Read(ref lastreceived);
                    try
                    {
                        requestHandler.SendAndForget(msg, RequestHandler.GetRequestHeaders(authtoken, trackingid));
                    }
                    catch (Exception e)
                    {
                        log.Warn("Send flow message failed. Reason {0}: {1}", e.GetType().Name, e.Message);
                        log.Debug(e, "Send flow message failed");
                    }
                }
                finally
                {
                    // Reopened in finally so a failed send cannot leave the gate closed and stop
                    // all later flow messages.
                    sendflowmessageinprogress = 0;
                }
            });
        }

        public STATE State
        {
            get { return _state; }
            // Transitions are applied and reported under stateLock, so concurrent changes are
            // serialised and OnStateChange receives each old/new pair in the order it was applied.
            // The callback runs while the lock is held.
            private set
            {
                lock (stateLock)
                {
                    STATE current = _state;
                    _state = value;
                    if (OnStateChange != null)
                        OnStateChange(current, value);
                }
            }
        }
    }
}
