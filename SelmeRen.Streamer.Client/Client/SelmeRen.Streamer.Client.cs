/*
 * Builds a market-data stream client from a fluent configuration and supplies the payload codecs
 * it runs on. StreamerAPI.Create reads a StreamConfig and rejects any transport other than
 * HttpStreamingTransportConfig. It then copies that config's timeouts into an
 * HttpStreamingTransport, resolves the wire format and builds an AuthService. All of these, plus
 * two static codec factories, go to a Stream, which a MarketdataStream then wraps. Outgoing
 * messages are serialized to JSON by PayloadEncoderImpl into an SMessage container, and incoming
 * containers are routed by PayloadDecoderImpl on their encoding and mimetype pair. UShortId and
 * UnixTimestamp supply wrapping ids and epoch milliseconds, and StreamerProtocol holds the HTTP
 * header names.
 */
using System;
using System.Text;
using System.Threading;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.SMessage;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Client.Json;
using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Client.Melletia;

namespace SelmeRen.Streamer.Client
{
    /// <summary>
    /// Wraps stream messages in a new BinaryMessage on every call; the overload taking an id also
    /// stamps it as the request id first.
    /// </summary>
    internal class DecodedPayloadEncoder
    {
        public IWrappedMessage Encode(StreamMessage data) {
            return new BinaryMessage().Decodedpayload(data);
        }

        /// <summary>
        /// Only RequestMessage instances receive the id, and the caller's object is changed in
        /// place, so it keeps that id after this returns. Any other message type is wrapped with
        /// the id ignored.
        /// </summary>
        public IWrappedMessage Encode(StreamMessage data, int id) {

            if (data is RequestMessage)
            {
                ((RequestMessage)data).RequestId = id;
            }

            return new BinaryMessage().Decodedpayload(data);
        }
    }

    /// <summary>
    /// Serializes outgoing messages to JSON and fills a single SMessage container. The same
    /// container is reused on every call, so each Encode overwrites the previous result and a
    /// caller must be done with it before encoding again.
    /// </summary>
    internal class PayloadEncoderImpl : Stream.PayloadEncoder {
        private readonly StreamMessageJsonWriter json = new StreamMessageJsonWriter();
        private readonly SMessage.SMessage smessage = new SMessage.SMessage();
        /// <summary>
        /// The sequence belongs to this encoder instance, so numbering starts over for every new
        /// PayloadEncoderImpl; each call of StreamerAPI's encoder factory makes a new one.
        /// </summary>
        private readonly LongSequence sequence = new LongSequence();

        /// <summary>
        /// Both arguments are required; passing null for either throws ArgumentException.
        /// </summary>
        public PayloadEncoderImpl(StreamMessageJsonWriter json, SMessage.SMessage smessage) {
            if (json == null) {
                throw new ArgumentException();
            }
            if (smessage == null) {
                throw new ArgumentException();
            }
            this.json = json;
            this.smessage = smessage;
        }

        public SMessage.SMessage Encode(StreamMessage payload) {
            // The message becomes a char array of JSON text, which is stored below as the payload.
            char[] b = json.Write(payload);
            smessage.Set(null /*raw*/);
            // Each call takes the next number from the per-instance sequence and stamps the
            // current Unix time in milliseconds.
            smessage.SequenceNumber = sequence.Next();
            smessage.Timestamp = UnixTimestamp.CurrentTimeMillis;
            // Header fields are fixed to id 0, no transfer encoding and the JSON mimetype. That is
            // exactly the pair handled by the first branch of PayloadDecoderImpl.Decode.
            smessage.Id = (ushort?) 0;
            smessage.Encoding = (char?) SMessageCodec.Encoding.NONE;
            smessage.Mimetype = (char?) SMessageCodec.Mimetype.JSON;
            smessage.Payload = b;
            return smessage;
        }
    }

    /// <summary>
    /// Turns a received SMessage into a StreamMessage, choosing a reader from the container's
    /// encoding and mimetype.
    /// </summary>
    internal class PayloadDecoderImpl : Stream.PayloadDecoder {
        private readonly StreamMessageJsonReader json;
        private readonly StreamMessageMelletiaReader melletia;

        /// <summary>
        /// Both readers are required; passing null for either throws ArgumentNullException.
        /// </summary>
        public PayloadDecoderImpl(StreamMessageJsonReader json, StreamMessageMelletiaReader melletia) {
            if (json == null) {
                throw new ArgumentNullException();
            }
            if (melletia == null) {
                throw new ArgumentNullException();
            }
            this.json = json;
            this.melletia = melletia;
        }

        /// <summary>
        /// Two pairs are recognized: NONE with JSON, read as text starting at PayloadOffset, and
        /// BASE64 with MELLETIA, decoded to bytes first. Any other pair, such as JSON under BASE64,
        /// returns null instead of throwing, so callers must check the result.
        /// </summary>
        public StreamMessage Decode(SMessage.SMessage container) {
            if (container.Encoding == SMessageCodec.Encoding.NONE
               && container.Mimetype == SMessageCodec.Mimetype.JSON)
            {
                char[] bytes = container.Get();

                return json.Read(bytes, container.PayloadOffset);
            }

            if (container.Encoding == SMessageCodec.Encoding.BASE64
                      && container.Mimetype == SMessageCodec.Mimetype.MELLETIA)
            {
                char[] src = container.Get();
                // Only PayloadLength chars from PayloadOffset are decoded; for example, offset 10
                // and length 8 decode chars 10 to 17 into 6 bytes. Invalid Base64 in that range
                // makes Convert throw FormatException.
                byte[] bytes = Convert.FromBase64CharArray(src, container.PayloadOffset, container.PayloadLength);
                return melletia.Read(bytes);
            }

            return null;
        }
    }

    /// <summary>
    /// Fluent settings read by StreamerAPI.Create. Each setter stores its argument unchecked and
    /// returns this for chaining, and the parameterless overload with the same name reads the value
    /// back.
    /// </summary>
    public class StreamConfig
    {
        /// <summary>
        /// Null means no conflation value was set, which is distinct from Conflation.NONE (0);
        /// Create passes either one to Stream as an int?.
        /// </summary>
        public static readonly int? CONFLATION_MS_DEFAULT = Conflation.DEFAULT;
        public static class Conflation
        {
            public static readonly int? NONE = 0;
            public static readonly int? DEFAULT = null;
        };


        /// <summary>
        /// Values are in milliseconds: 15 * 1000 is 15 seconds.
        /// </summary>
        public const int CONNECTTIMEOUT_MS_DEFAULT = 15 * 1000;
        public const int RESPONSETIMEOUT_MS_DEFAULT = 15 * 1000;

        public const bool REJECT_EXCESSIVE_CONNECTION_DEFAULT = false;
        public const int RECEIVE_BUFFER_SIZE_DEFAULT = 4096;
        public const string FORMAT_DEFAULT = "application/melletia";

        public const bool IS_RECONNECT_DEFAULT = false;
        public const bool IS_ALWAYS_REOPEN_DEFAULT = false;
        /// <summary>
        /// Create copies the reconnect settings to Stream; the timeout is in milliseconds, 5000 by
        /// default.
        /// </summary>
        public const int RECONNECT_MAX_ATTEMPTS_DEFAULT = 3;
        public const int RECONNECT_TIMEOUT_DEFAULT = 5 * 1000;
        public const bool RECEIVE_ALL_MISSED_DATA_DEFAULT = false;
        public const bool RECEIVE_LATEST_MISSED_DATA_DEFAULT = false;
        public const string CONNECTION_FROM_DEFAULT = "external";
        /// <summary>
        /// 1 * 1000 * 60 is 60000 ms, one minute.
        /// </summary>
        public const int INTERVAL_PERIOD_DEFAULT = 1 * 1000 * 60;
        public const bool USER_SYMBOLOGY_DEFAULT = false;

        /// <summary>
        /// Null by default; Create assigns it to Stream.EntMax unchanged.
        /// </summary>
        public const string ENT_MAX_DEFAULT = null;

        private int reconnectMaxAttempts;
        private int reconnectTimeout;
        private bool isReconnect;
        private bool isAlwaysReopen;
        private int? conflation_ms;
        private int receiveBufferSize;
        private AuthConfig auth;
        private MarketdataStreamConfig marketdataStream;
        private int connecttimeout_ms;
        private int responsetimeout_ms;
        private bool? rejectExcessiveConnection;
        private TransportConfig transport;
        private string format;
        private bool receiveAllMissedData;
        private bool receiveLatestMissedData;
        private string connectionFrom;
        private int intervalPeriod_ms;
        private bool userSymbology;

        private string entMax;

        public StreamConfig()
        {
            this.conflation_ms = CONFLATION_MS_DEFAULT;
            this.auth = new AuthConfig();
            this.marketdataStream = new MarketdataStreamConfig();
            this.connecttimeout_ms = CONNECTTIMEOUT_MS_DEFAULT;
            this.responsetimeout_ms = RESPONSETIMEOUT_MS_DEFAULT;
            this.rejectExcessiveConnection = REJECT_EXCESSIVE_CONNECTION_DEFAULT;
            // The default transport is the only kind StreamerAPI.Create accepts; replacing it with
            // any other TransportConfig makes Create throw.
            this.transport = new HttpStreamingTransportConfig();
            this.format = FORMAT_DEFAULT;
            this.receiveBufferSize = RECEIVE_BUFFER_SIZE_DEFAULT;
            this.isReconnect = IS_RECONNECT_DEFAULT;
            this.isAlwaysReopen = IS_ALWAYS_REOPEN_DEFAULT;
            this.reconnectMaxAttempts = RECONNECT_MAX_ATTEMPTS_DEFAULT;
            this.reconnectTimeout = RECONNECT_TIMEOUT_DEFAULT;
            this.receiveAllMissedData = RECEIVE_ALL_MISSED_DATA_DEFAULT;
            this.receiveLatestMissedData = RECEIVE_LATEST_MISSED_DATA_DEFAULT;
            this.connectionFrom = CONNECTION_FROM_DEFAULT;
            this.intervalPeriod_ms = INTERVAL_PERIOD_DEFAULT;
            this.userSymbology = USER_SYMBOLOGY_DEFAULT;
            this.entMax = ENT_MAX_DEFAULT;
        }

        public StreamConfig ReconnectMaxAttempts(int val)
        {
            this.reconnectMaxAttempts = val; return this;
        }

        public int ReconnectMaxAttempts()
        {
            return this.reconnectMaxAttempts;
        }

        public StreamConfig ReconnectTimeout(int val)
        {
            this.reconnectTimeout = val; return this;
        }

        public int ReconnectTimeout()
        {
            return this.reconnectTimeout;
        }

        public StreamConfig IsReconnect(bool val)
        {
            this.isReconnect = val; return this;
        }

        public bool IsReconnect()
        {
            return this.isReconnect;
        }

        /// <summary>
        /// Stored here as isAlwaysReopen, but Create assigns it to Stream.IsAlwaysReconnect.
        /// </summary>
        public StreamConfig IsAlwaysReopen(bool val)
        {
            this.isAlwaysReopen = val; return this;
        }

        public bool IsAlwaysReopen()
        {
            return this.isAlwaysReopen;
        }

        /// <summary>
        /// Null returns to the default, and Conflation.NONE sets 0.
        /// </summary>
        public StreamConfig ConflationMs(int? val)
        {
            this.conflation_ms = val; return this;
        }

        public int? ConflationMs()
        {
            return this.conflation_ms;
        }

        public int ReceiveBufferSize()
        {
            return this.receiveBufferSize;
        }

        public StreamConfig Auth(AuthConfig val)
        {
            this.auth = val; return this;
        }

        public AuthConfig Auth()
        {
            return this.auth;
        }

        public StreamConfig MarketdataStream(MarketdataStreamConfig val)
        {
            this.marketdataStream = val; return this;
        }

        public MarketdataStreamConfig MarketdataStream()
        {
            return this.marketdataStream;
        }

        public StreamConfig ConnectTimeoutMs(int val)
        {
            this.connecttimeout_ms = val; return this;
        }

        public int ConnectTimeoutMs()
        {
            return this.connecttimeout_ms;
        }

        public StreamConfig RejectExcessiveConnection(bool? val)
        {
            this.rejectExcessiveConnection = val; return this;
        }

        public bool? RejectExcessiveConnection()
        {
            return this.rejectExcessiveConnection;
        }

        public StreamConfig ResponseTimeoutMs(int val)
        {
            this.responsetimeout_ms = val; return this;
        }

        public int ResponseTimeoutMs()
        {
            return this.responsetimeout_ms;
        }

        public StreamConfig Transport(TransportConfig val)
        {
            this.transport = val; return this;
        }

        public TransportConfig Transport()
        {
            return this.transport;
        }

        /// <summary>
        /// Stored unchecked; Create replaces any value other than the two supported formats, null
        /// included, with FORMAT_DEFAULT.
        /// </summary>
        public StreamConfig Format(string val)
        {
            this.format = val; return this;
        }

        public string Format()
        {
            return this.format;
        }

        public StreamConfig ReceiveAllMissedData(bool val)
        {
            this.receiveAllMissedData = val; return this;
        }

        public bool ReceiveAllMissedData()
        {
            return this.receiveAllMissedData;
        }

        public StreamConfig ReceiveLatestMissedData(bool val)
        {
            this.receiveLatestMissedData = val; return this;
        }

        public bool ReceiveLatestMissedData()
        {
            return this.receiveLatestMissedData;
        }

        public StreamConfig ConnectionFrom(string val)
        {
            this.connectionFrom = val; return this;
        }

        public string ConnectionFrom()
        {
            return this.connectionFrom;
        }

        public StreamConfig IntervalPeriodMs(int val)
        {
            this.intervalPeriod_ms = val; return this;
        }

        public int IntervalPeriodMs()
        {
            return this.intervalPeriod_ms;
        }

        public StreamConfig UserSymbology(bool val)
        {
            this.userSymbology = val; return this;
        }

        public bool UserSymbology()
        {
            return this.userSymbology;
        }

        public StreamConfig EntMax(string val)
        {
            this.entMax = val; return this;
        }

        public string EntMax()
        {
            return this.entMax;
        }
    }

    /// <summary>
    /// Create passes this whole object to the MarketdataStream constructor.
    /// </summary>
    public class MarketdataStreamConfig {
        public const bool IS_SYNCHRONOUS_DEFAULT = false;
        /// <summary>
        /// The default capacity is 200000; no bound is checked here.
        /// </summary>
        public const int QUEUE_CAPACITY_DEFAULT = 200000;
        public const bool ENABLE_METRICS_DEFAULT = false;

        private bool enableMetrics;
        private bool isSynchronousMessageProcessing;
        private int queueCapacity;

        public MarketdataStreamConfig()
        {
            this.isSynchronousMessageProcessing = IS_SYNCHRONOUS_DEFAULT;
            this.queueCapacity = QUEUE_CAPACITY_DEFAULT;
            this.enableMetrics = ENABLE_METRICS_DEFAULT;
        }

        public MarketdataStreamConfig EnableMetrics(bool val) {
          this.enableMetrics = val; return this;
        }

        public bool EnableMetrics() {
          return this.enableMetrics;
        }

        public MarketdataStreamConfig IsSynchronousMessageProcessing(bool val) {
          this.isSynchronousMessageProcessing = val; return this;
        }

        public bool IsSynchronousMessageProcessing() {
          return this.isSynchronousMessageProcessing;
        }

        public MarketdataStreamConfig QueueCapacity(int val){
          this.queueCapacity = val; return this;
        }

        public int QueueCapacity(){
          return this.queueCapacity;
        }
    };

    /// <summary>
    /// Host, path and timeout that Create uses to build the AuthService; the timeout is in
    /// milliseconds.
    /// </summary>
    public class AuthConfig {
        public const string HOST_DEAULT = "app.selmeren.com";
        public const string PATH_DEFAULT = "/auth/p/authenticate/v0/";
        public const int TIMEOUT_MS_DEFAULT = 15 * 1000;

        private string host;
        private string path;
        private int timeout_ms;

        public AuthConfig()
        {
            this.host = HOST_DEAULT;
            this.path = PATH_DEFAULT;
            this.timeout_ms = TIMEOUT_MS_DEFAULT;
        }

        public AuthConfig Host(string val)
        {
            this.host = val; return this;
        }

        public string Host()
        {
            return this.host;
        }

        public AuthConfig Path(string val)
        {
            this.path = val; return this;
        }

        public string Path()
        {
            return this.path;
        }

        public AuthConfig TimeoutMs(int val)
        {
            this.timeout_ms = val; return this;
        }

        public int TimeoutMs()
        {
            return this.timeout_ms;
        }
    }

    /// <summary>
    /// Base type with no members; Create checks the concrete type to pick a transport.
    /// </summary>
    public abstract class TransportConfig
    {
    }

    /// <summary>
    /// Create copies each timeout (in milliseconds) and the read buffer size onto
    /// HttpStreamingTransport, one property at a time.
    /// </summary>
    public class HttpStreamingTransportConfig : TransportConfig
    {
        public const int OPENTIMEOUT_MS_DEFAULT = 15 * 1000;
        public const int READBUFFERSIZE_DEFAULT = 8192;
        /// <summary>
        /// The read timeout defaults to 120 seconds, while the other timeouts default to 15.
        /// </summary>
        public const int READTIMEOUT_MS_DEFAULT = 120 * 1000;
        public const int SENDTIMEOUT_MS_DEFAULT = 15 * 1000;
        public const int CLOSETIMEOUT_MS_DEFAULT = 15 * 1000;

        private int opentimeout_ms;
        private int readbuffersize;
        private int readtimeout_ms;
        private int sendtimeout_ms;
        private int closetimeout_ms;

        public HttpStreamingTransportConfig()
        {
            this.opentimeout_ms = OPENTIMEOUT_MS_DEFAULT;
            this.readbuffersize = READBUFFERSIZE_DEFAULT;
            this.readtimeout_ms = READTIMEOUT_MS_DEFAULT;
            this.sendtimeout_ms = SENDTIMEOUT_MS_DEFAULT;
            this.closetimeout_ms = CLOSETIMEOUT_MS_DEFAULT;
        }

        public HttpStreamingTransportConfig OpenTimeoutMs(int val)
        {
            this.opentimeout_ms = val; return this;
        }

        public int OpenTimeoutMs()
        {
            return this.opentimeout_ms;
        }

        public HttpStreamingTransportConfig ReadBufferSize(int val)
        {
            this.readbuffersize = val; return this;
        }

        public int ReadBufferSize()
        {
            return this.readbuffersize;
        }

        public HttpStreamingTransportConfig ReadTimeoutMs(int val)
        {
            this.readtimeout_ms = val; return this;
        }

        public int ReadTimeoutMs()
        {
            return this.readtimeout_ms;
        }

        public HttpStreamingTransportConfig SendTimeoutMs(int val)
        {
            this.sendtimeout_ms = val; return this;
        }

        public int SendTimeoutMs()
        {
            return this.sendtimeout_ms;
        }

        public HttpStreamingTransportConfig CloseTimeoutMs(int val)
        {
            this.closetimeout_ms = val; return this;
        }

        public int CloseTimeoutMs()
        {
            return this.closetimeout_ms;
        }
    }

    /// <summary>
    /// Has no settings; passing it to Create throws ArgumentException, because only
    /// HttpStreamingTransportConfig is accepted.
    /// </summary>
    public class WebSocketTransportConfig : TransportConfig
    {
        public WebSocketTransportConfig() {
        }
    }

    /// <summary>
    /// The constructors are internal, so only this library creates the exception. The params
    /// overload builds its message with string.Format, which throws FormatException if placeholders
    /// and arguments do not match.
    /// </summary>
    public class StreamException : Exception {
        internal StreamException(string message) : base(message) {
        }
        internal StreamException(string fmt, params object[] args) : base(string.Format(fmt, args)) {
        }
        internal StreamException(string message, Exception cause) : base(message, cause) {
        }
    }
    public static class StreamerAPI {
        /// <summary>
        /// Each call of a factory builds new reader and writer instances, while the two factory
        /// delegates are shared by every stream Create builds.
        /// </summary>
        private static Factory<Stream.PayloadDecoder> PAYLOAD_DECODER_FACTORY = () => {
                return new PayloadDecoderImpl(new StreamMessageJsonReader(), new StreamMessageMelletiaReader());
            };

        private static Factory<Stream.PayloadEncoder> PAYLOAD_ENCODER_FACTORY = () => {
                return new PayloadEncoderImpl(new StreamMessageJsonWriter(), new SMessage.SMessage());
            };

        /// <summary>
        /// The transport type is checked before any object is built, so an unsupported transport
        /// fails with nothing created. For example, a WebSocketTransportConfig gives
        /// ArgumentException with the message Transport not supported 'WebSocketTransportConfig'.
        /// </summary>
        public static MarketdataStream Create(StreamConfig cfg) {
            if (!(cfg.Transport() is HttpStreamingTransportConfig)) {
                throw new ArgumentException(string.Format("Transport not supported '{0}'", cfg.Transport().GetType().Name));
            }
            HttpStreamingTransportConfig nt = (HttpStreamingTransportConfig)cfg.Transport();

            HttpStreamingTransport transport = new HttpStreamingTransport();
            transport.OpenTimeout = nt.OpenTimeoutMs();
            transport.ReadBufferSize = nt.ReadBufferSize();
            transport.ReadTimeout = nt.ReadTimeoutMs();
            transport.SendTimeout = nt.SendTimeoutMs();
            transport.CloseTimeout = nt.CloseTimeoutMs();

            // An unsupported format falls back to the default. Only the binary format switches the
            // transport to binary mode; otherwise it is left as constructed.
            string format = GetStreamFormat(cfg);
            if (IsBinaryFormat(format)) {
                transport.IsBinary(true);
            }
            int? conflation_ms = cfg.ConflationMs();
            bool? rejectExcessiveConnection = cfg.RejectExcessiveConnection();
            bool isSynchronousMessageProcessing = cfg.MarketdataStream().IsSynchronousMessageProcessing();
            int queueCapacity = cfg.MarketdataStream().QueueCapacity();
            int receiveBufferSize = cfg.ReceiveBufferSize();

            // Host and path go to the AuthService constructor, and the timeout is assigned after
            // construction.
            AuthService auth= new AuthService(cfg.Auth().Host(), cfg.Auth().Path());
            auth.Timeout = cfg.Auth().TimeoutMs();

            Factory<Stream.PayloadDecoder> decoder = PAYLOAD_DECODER_FACTORY;
            Factory<Stream.PayloadEncoder> encoder = PAYLOAD_ENCODER_FACTORY;

            // Core wiring goes through the constructor, and the remaining tuning values are
            // assigned by the object initializer right after it returns.
            Stream stream = new Stream(transport, format, conflation_ms, rejectExcessiveConnection, receiveBufferSize, auth, decoder, encoder) {
                ConnectTimeout = cfg.ConnectTimeoutMs(),
                ResponseTimeout = cfg.ResponseTimeoutMs(),
                ReconnectTimeout = cfg.ReconnectTimeout(),
                ReconnectMaxAttempts = cfg.ReconnectMaxAttempts(),
                IsReconnect = cfg.IsReconnect(),
                IsAlwaysReconnect = cfg.IsAlwaysReopen(),
                ReceiveAllMissedData = cfg.ReceiveAllMissedData(),
                ReceiveLatestMissedData = cfg.ReceiveLatestMissedData(),
                ConnectionFrom = cfg.ConnectionFrom(),
                IntervalPeriod = cfg.IntervalPeriodMs(),
                UserSymbology = cfg.UserSymbology(),
                EntMax = cfg.EntMax()
            };

            // The resolved format, not the raw config value, is passed again, so the wrapper and
            // Stream agree on it.
            MarketdataStream mds = new MarketdataStream(stream, format, cfg.MarketdataStream());
            return mds;
        }

        /// <summary>
        /// The three logging methods forward straight to LoggerFactory.
        /// </summary>
        public static void UpdateLogLevel(LogLevel logLevel) {
            LoggerFactory.UpdateLogLevel(logLevel);
        }
        public static void UpdateLogConfig(LogLevel logLevel, string file) {
            LoggerFactory.UpdateLogConfig(logLevel, file);
        }
        public static void ResetLogConfig() {
            LoggerFactory.ResetConfig();
        }
        static Logger log = LoggerFactory.Get(typeof(StreamerAPI));
        /// <summary>
        /// Returns the configured format only when it is supported. For example, application/json
        /// is logged at debug level and replaced by application/melletia.
        /// </summary>
        static string GetStreamFormat(StreamConfig config) {
            if (IsSupportedFormat(config.Format())) {
                return config.Format();
            }
            log.Debug("Ignoring unsupported format {0}. Default format will be used instead.", config.Format());
            return StreamConfig.FORMAT_DEFAULT;
        }
        /// <summary>
        /// Exact, case-sensitive comparison; null matches neither, since string.Equals(null) is
        /// false.
        /// </summary>
        static bool IsSupportedFormat(string format) {
            return "application/qitch".Equals(format)
              || "application/melletia".Equals(format);
        }
        /// <summary>
        /// Only the qitch format counts as binary; the default melletia format does not.
        /// </summary>
        static bool IsBinaryFormat(string format) {
            return "application/qitch".Equals(format);
        }
    }

    /// <summary>
    /// Protocol constants: the library name and version, and the HTTP header names of the stream
    /// protocol.
    /// </summary>
    internal static class StreamerProtocol {
        public static readonly string VERSION = "2.64.0";
        public static readonly string LIBRARY = "DotNet";

        public static class HTTP_HEADER {
            public static readonly string X_STREAM_VERSION = "X-Stream-Version";
            public static readonly string X_STREAM_SID = "X-Stream-Sid";
            public static readonly string X_STREAM_WMID = "X-Stream-Wmid";
            /// <summary>
            /// Named X_STREAM_TOKEN, but its value is the standard Authorization header.
            /// </summary>
            public static readonly string X_STREAM_TOKEN = "Authorization";
            public static readonly string X_STREAM_CONFLATION = "X-Stream-Conflation";
            public static readonly string X_STREAM_LIBRARY = "X-Stream-Lib";
            public static readonly string X_STREAM_REJECT = "X-Stream-Reject";
            public static readonly string X_STREAM_FORMAT = "X-Stream-Format";
            public static readonly string X_STREAM_ISRECONNECT = "X-Stream-isReconnect";
            public static readonly string X_STREAM_PREVIOUS_CONNECTION_ID = "X-Stream-Previous-Connection-Id";
            public static readonly string X_STREAM_ISALWAYSREOPEN = "X-Stream-isAlwaysReopen";
            public static readonly string X_STREAM_RECEIVE_ALL_MISSED_DATA = "X-Stream-isReceiveAllMissedData";
            public static readonly string X_STREAM_RECEIVE_LATEST_MISSED_DATA = "X-Stream-isReceiveLatestMissedData";
            public static readonly string X_STREAM_CONNECTION_FROM = "X-Stream-connectionFrom";
            public static readonly string X_STREAM_INTERVAL_PERIOD = "X-Stream-Interval-Period";
            public static readonly string X_STREAM_USER_SYMBOLOGY = "X-Stream-User-Symbology";

            public static readonly string X_STREAM_ENT_MAX = "X-Stream-EntMax";
        }

        /// <summary>
        /// Picks the header that carries a credential: Sid and Wmid each have their own header,
        /// while Token and OAuthToken both use Authorization. Any other type returns null, and so
        /// does a null token, because is is false for null.
        /// </summary>
        public static string AuthHttpHeaderName(AuthToken token) {
            if (token is Sid) {
                return HTTP_HEADER.X_STREAM_SID;
            }
            if (token is Wmid) {
                return HTTP_HEADER.X_STREAM_WMID;
            }
            if (token is Token) {
                return HTTP_HEADER.X_STREAM_TOKEN;
            }
            if (token is OAuthToken) {
                return HTTP_HEADER.X_STREAM_TOKEN;
            }
            return null;
        }
    }

    /// <summary>
    /// Counter of 16-bit ids guarded by a lock; 0 is reserved as NULL_VALUE and never produced.
    /// </summary>
    internal class UShortId {
        public const ushort NULL_VALUE = 0;
        public const ushort MIN_VALUE = 1;
        public const ushort MAX_VALUE = 0xFFFF;
        private readonly object valuelock = new object();
        private ushort value;

        public UShortId() : this(/*initial value*/ MIN_VALUE) {
        }

        /// <summary>
        /// Rejects 0, the NULL_VALUE, as a starting value.
        /// </summary>
        public UShortId(ushort initialvalue) {
            if (initialvalue < MIN_VALUE) {
                throw new ArgumentException("Initial value cannot be smaller then min value");
            }
            if (initialvalue > MAX_VALUE) {
                throw new ArgumentException("Initial value cannot be larger then max value");
            }

            this.value = initialvalue;
        }

        /// <summary>
        /// Returns the current value, then advances it, wrapping to MIN_VALUE at MAX_VALUE: after
        /// 65535 the next call returns 1, never 0. The lock keeps two concurrent callers from
        /// receiving the same id within one cycle.
        /// </summary>
        public ushort Next() {
            lock (valuelock) {
                ushort ret = this.value;
                if (this.value < MAX_VALUE) {
                    this.value++;
                }
                else {
                    this.value = MIN_VALUE;
                }

                return ret;
            }
        }
    }

    /// <summary>
    /// Conversions between DateTime and milliseconds since the Unix epoch in UTC.
    /// </summary>
    internal static class UnixTimestamp {
        private static readonly DateTime BASE = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private const long TICKS_PER_MILLIS = 10000;

        public static long CurrentTimeMillis {
            // A tick is 100 ns, so dividing the tick difference by 10000 gives milliseconds;
            // integer division drops any fraction of a millisecond.
            get { return (DateTime.UtcNow.Ticks - BASE.Ticks) / TICKS_PER_MILLIS; }
        }

        /// <summary>
        /// Example: 1500 gives a UTC DateTime one and a half seconds past the epoch.
        /// </summary>
        public static DateTime FromUnixTimeMillis(long millis) {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(millis);
        }
    }
}
