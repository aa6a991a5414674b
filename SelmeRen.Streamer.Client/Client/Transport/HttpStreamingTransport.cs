using SelmeRen.Streamer.Client.Atmosphere;
using SelmeRen.Streamer.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace SelmeRen.Streamer.Client.Transport
{
    /// <summary>
    /// Transport using the HTTP streaming protocol.
    /// </summary>
    /// <remarks>
    /// <para>This transport can be used for reading a text or binary stream from an HTTP server.</para>
    /// <para>By default the data is read as text, data can be read as bytes by setting flag with <see cref="IsBinary()"/></para>
    /// <para>
    /// By default encoding is assumed to be UTF8 when reading as text. When reading as bytes no assumption is
    /// imposed onto the underlaying data, however it may be the case that a protocol decoder makes assumption regarding the data being transferred.
    /// No other encodings are supported.
    /// </para>
    /// <para>
    /// Once streaming is started, data received by the provided callbacks must be handled as quickly as possible as data for chunks of 8192 bytes
    /// are reported while the incoming data buffers internally.
    /// </para>
    /// <para>The instances of this transport are not thread safe.</para>
    /// </remarks>
    internal class HttpStreamingTransport : ITransport
    {
        private static Logger log = LoggerFactory.Get(typeof(HttpStreamingTransport));

        /// <summary>
        /// These are volatile because the reader thread started by Open reads the settings and
        /// callbacks while the caller's thread may change them. Each read sees the latest write,
        /// but no lock is taken.
        /// </summary>
        private volatile int _opentimeout;
        private volatile int _readbuffersize;
        private volatile int _readtimeout;
        private volatile int _sendtimeout;
        private volatile int _closetimeout;

        private volatile OnText _ontext;
        private volatile OnBytes _onbytes;
        private volatile OnError _onerror;
        private volatile OnEndOfStream _onEndOfStream;

        private volatile bool isBinary;

        /// <summary>
        /// Taken from the open response's headers. It is null until Open succeeds and is not
        /// cleared when the stream ends.
        /// </summary>
        private volatile string atmosphereTrackingId;  

        /// <summary>
        /// Create a new HTTP streaming protocol transport.
        /// </summary>
        /// <remarks>
        /// By default transport is set to text mode.
        /// </remarks>
        public HttpStreamingTransport()
        {
            OpenTimeout = 15 * 1000;
            // Read allocates its buffer once per stream, so changing this after Open affects only
            // the next Open.
            ReadBufferSize = 8192;
            ReadTimeout = 120 * 1000;
            SendTimeout = 15 * 1000;
            CloseTimeout = 15 * 1000;
            isBinary = false;
        }

        /// <summary>
        /// Close sets this before ending the stream, so the reader treats the resulting exception
        /// as expected rather than as an error. The reader resets it when it ends.
        /// </summary>
        private volatile bool closing;

        /// <summary>
        /// Gets or sets the maximum amount of time (in milliseconds) to wait when attempting to open a connection. <br />
        /// Default is <strong>15000</strong> milliseconds.
        /// </summary>
        public int OpenTimeout
        {
            get { return this._opentimeout; }
            set { this._opentimeout = value; }
        }

        /// <summary>
        /// Gets or sets the size of the buffer to use when reading from the server. <br />
        /// Default is <strong>8192</strong> byte
        /// </summary>
        /// <remarks>
        /// Data is reported on chunks of bytes. When reading as character buffer these are the underlying buffer toward stream and then translated.
        /// </remarks>
        public int ReadBufferSize
        {
            get { return this._readbuffersize; }
            set { this._readbuffersize = value; }
        }

        /// <summary>
        /// Gets or sets the maximum amount of time (in milliseconds) to wait when reading from the server. <br />
        /// Default is <strong>120000</strong> milliseconds.
        /// </summary>
        public int ReadTimeout
        {
            get { return this._readtimeout; }
            set { this._readtimeout = value; }
        }

        /// <summary>
        /// Gets or sets the maximum amount of time (in milliseconds) to wait when sending bytes to the server. <br />
        /// Default is <strong>15000</strong> milliseconds.
        /// </summary>
        public int SendTimeout
        {
            get { return this._sendtimeout; }
            set { this._sendtimeout = value; }
        }

        /// <summary>
        /// Gets or sets the maximum amount of time (in milliseconds) to wait when attempting to close the connection.<br />
        /// Default is <strong>15000</strong> milliseconds.
        /// </summary>
        public int CloseTimeout
        {
            get { return this._closetimeout; }
            set { this._closetimeout = value; }
        }

        /// <summary>
        /// Gets or sets the callback used to deliver text data that has been read from the server. <br />
        /// Default is <strong>null</strong>.
        /// </summary>
        public OnText OnText
        {
            get { return this._ontext; }
            set { this._ontext = value; }
        }

        /// <summary>
        /// Gets or sets the callback used to deliver data that has been read from the server as bytes.<br />
        /// Default is <strong>null</strong>.
        /// </summary>
        public OnBytes OnBytes
        {
            get { return this._onbytes; }
            set { this._onbytes = value; }
        }

        /// <summary>
        /// Gets or sets the callback used to deliver any error that may occour while reading from the server.<br />
        /// Default is <strong>null</strong>.
        /// </summary>
        public OnError OnError
        {
            get { return this._onerror; }
            set { this._onerror = value; }
        }

        public OnEndOfStream OnEndOfStream
        {
            get { return this._onEndOfStream; }
            set { this._onEndOfStream = value; }
        }

        // HTTP Response
        private volatile Uri baseuri;

        /// <summary>
        /// Non-null while a stream is open. Open refuses to run while it is set, Send requires it,
        /// and the reader thread clears it when it ends.
        /// </summary>
        private volatile HttpWebResponse downstream;

        private volatile Thread reader;

        // Methods

        public bool IsBinary()
        {
            return this.isBinary;
        }

        /// <summary>
        /// Read checks this for every chunk, so switching mode while streaming changes how the next
        /// chunk is delivered.
        /// </summary>
        public void IsBinary(bool value)
        {
            this.isBinary = value;
        }

        public string getAtmosphereTrackingId()
        {
            return this.atmosphereTrackingId;
        }

        /// <summary>
        /// Blocks until the response headers arrive or OpenTimeout elapses. It then starts a thread
        /// that delivers the body through the callbacks, and returns without waiting for data.
        /// </summary>
        public void Open(string url, Dictionary<string, string> headers)
        {
            if (this.downstream != null)
            {
                throw new TransportException("Transport already open");
            }

            var uri = new Uri(url);
            var baseuribuilder = new UriBuilder();
            baseuribuilder.Scheme = uri.Scheme;
            baseuribuilder.Host = uri.Host;
            if (!uri.IsDefaultPort)
            {
                baseuribuilder.Port = uri.Port;
            }

            baseuribuilder.Path = uri.AbsolutePath;

            this.baseuri = baseuribuilder.Uri;

            // Create request that will open the stream
            var request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = WebRequestMethods.Http.Get;
            request.KeepAlive = false;
            request.Timeout = OpenTimeout;
            // Timeout bounds only GetResponse. ReadWriteTimeout bounds each read of the body, so a
            // server silent for longer than ReadTimeout ends the stream through OnError.
            request.ReadWriteTimeout = ReadTimeout;
            AddHttpHeaders(request, headers);
            // GetResponse itself throws WebException for error statuses. The check below also
            // rejects other statuses, such as 204.
            var response = (HttpWebResponse)request.GetResponse();

            if (response.StatusCode != HttpStatusCode.OK)
            {
                // Closed before throwing, since nothing else will release this response.
                response.Close();
                throw new TransportException("Open failed. HTTP {0} {1}", response.StatusCode, response.StatusDescription);
            }

            this.atmosphereTrackingId = response.GetResponseHeader(AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRACKING_ID);
            // Assigned before the reader starts. The reader clears it when the stream ends, so
            // assigning it afterward could leave it set for a stream that has already ended.
            this.downstream = response;
            reader = new Thread(Read);
            reader.Start(response.GetResponseStream());
        }

        /// <summary>
        /// Runs on the reader thread until a zero-byte read or an exception, then reports exactly
        /// one of OnError or OnEndOfStream. An exception raised while closing counts as end of
        /// stream.
        /// </summary>
        private void Read(object param)
        {
            log.Debug("Start reading from stream");
            Exception fatalException = null;

            using (var stream = (System.IO.Stream)param)
            {
                var buffer = new byte[ReadBufferSize];
                var utf8 = System.Text.Encoding.UTF8.GetDecoder(); // keeps a character split across reads

                try
                {
                    while (true)
                    {
                        var bytesread = stream.Read(buffer, 0, buffer.Length);
                        if (bytesread == 0)
                        {
                            break;
                        }

                        if (!isBinary)
                        {
                            // The decoder holds back the bytes of an incomplete character. If a
                            // read ends with two bytes of a three-byte character, those two are
                            // decoded together with the next read.
                            var chars = new char[utf8.GetCharCount(buffer, 0, bytesread)];
                            utf8.GetChars(buffer, 0, bytesread, chars, 0);
                            if (chars.Length > 0) // a read may hold only part of a character
                            {
                                CallOnText(chars);
                            }
                        }
                        else
                        {
                            // Copied so the callback owns an array that the next read will not
                            // overwrite.
                            var received = new byte[bytesread];
                            Array.Copy(buffer, received, bytesread);
                            CallOnBytes(received);
                        }
                    }
                }
                catch (Exception e)
                {
                    if (closing)
                    {
                        log.Debug(e, "Ignored exeption during close");
                    }
                    else
                    {
                        fatalException = e;
                    }
                }
            }

            log.Debug("Terminate reading from stream");
            // Cleared before the callbacks run, so a callback may call Open again.
            this.downstream = null;
            this.closing = false;

            if (fatalException != null)
            {
                log.Debug(fatalException, "Unexpected exception while reading from stream");
                CallOnError(fatalException);
            }
            else
            {
                log.Debug("Reached end of stream");
                CallOnEndOfStream();
            }
        }

        /// <summary>
        /// With no callback set, the chunk is dropped. A callback exception is rethrown as
        /// StreamException, which ends the read loop and reaches OnError unless closing.
        /// </summary>
        private void CallOnText(char[] text)
        {
            var callback = this.OnText;
            if (callback != null)
            {
                try
                {
                    callback(text);
                }
                catch (Exception e)
                {
                    log.Debug(e, "On text callback threw an exception.");
                    throw new StreamException("On text callback threw an exception.", e);
                }
            }
        }

        private void CallOnBytes(byte[] bytes)
        {
            var callback = this.OnBytes;
            if (callback != null)
            {
                try
                {
                    callback(bytes);
                }
                catch (Exception e)
                {
                    log.Debug(e, "On bytes callback threw an exception.");
                    throw new StreamException("On bytes callback threw an exception.", e);
                }
            }
        }

        /// <summary>
        /// Exceptions are only logged here, because an exception left unhandled on the reader
        /// thread ends the process.
        /// </summary>
        private void CallOnError(Exception e)
        {
            var callback = this.OnError;
            if (callback != null)
            {
                try
                {
                    callback(e);
                }
                catch (Exception e2)
                {
                    log.Warn("On error callback threw an exception. Reason {0}: {1}", e2.GetType().Name, e2.Message);
                    log.Debug(e2, "On error callback threw an exception.");
                }
            }
        }

        private void CallOnEndOfStream()
        {
            var callback = this.OnEndOfStream;
            if (callback != null)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    log.Warn("On end of stream callback threw an exception. Reason {0}: {1}", e.GetType().Name, e.Message);
                    log.Debug(e, "On end of stream callback threw an exception.");
                }
            }
        }

        /// <summary>
        /// Null text sends nothing; other text is sent as UTF-8.
        /// </summary>
        public void Send(char[] text, Dictionary<string, string> headers)
        {
            if (text == null)
            {
                return;
            }

            Send(System.Text.Encoding.UTF8.GetBytes(text), headers);
        }

        /// <summary>
        /// Each call is a separate POST to the base URI. Throws TransportException if the transport
        /// is not open or the reply is not 200 OK.
        /// </summary>
        public void Send(byte[] bytes, Dictionary<string, string> headers)
        {
            if (this.downstream == null)
            {
                throw new TransportException("Transport closed");
            }

            var request = (HttpWebRequest)WebRequest.Create(this.baseuri);
            request.Method = "POST";
            // Timeout bounds GetRequestStream and GetResponse.
            request.Timeout = SendTimeout;

            AddHttpHeaders(request, headers);
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            catch (Exception e)
            {
                log.Debug(string.Format("There was a problem sending the request to the server. Reason: {0}", e));
                throw;
            }

            using (var response = (HttpWebResponse)request.GetResponse())
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new TransportException("Send failed. HTTP {0} {1}", response.StatusCode, response.StatusDescription);
                }
            }
        }

        /// <summary>
        /// Does nothing if not open. Sends a GET to the base URI with the given headers, then
        /// always closes the stream, even when that request fails, and waits for the reader.
        /// </summary>
        public void Close(Dictionary<string, string> headers)
        {
            if (this.downstream == null)
            {
                return;
            }

            // Set before anything ends the stream, so the reader sees it when its blocked Read
            // fails.
            this.closing = true;
            var request = (HttpWebRequest)WebRequest.Create(this.baseuri);
            request.Method = "GET";
            request.Timeout = CloseTimeout;
            AddHttpHeaders(request, headers);
            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw new TransportException("Close failed. HTTP {0} {1}", response.StatusCode, response.StatusDescription);
                    }
                }
            }
            finally
            {
                var current = this.downstream; // read once: the reader thread sets it to null when it ends
                if (current != null)
                {
                    // Closing the response makes the reader's blocked Read fail or return, which
                    // ends the reader thread.
                    current.Close();
                }
                // Close may be called from a callback on the reader thread, which cannot wait for
                // itself to end. If the reader does not end within CloseTimeout, Close returns
                // anyway with the stream still marked open, so an immediate Open can throw.
                if (reader != Thread.CurrentThread)
                {
                    reader.Join(CloseTimeout); // the stream is done with before it is opened again
                }
            }
        }

        /// <summary>
        /// Null or empty adds nothing. Headers.Add throws ArgumentException for headers that
        /// HttpWebRequest sets through properties, such as Content-Length or User-Agent.
        /// </summary>
        private static void AddHttpHeaders(HttpWebRequest request, Dictionary<string, string> headers)
        {
            if (headers == null || headers.Count == 0)
            {
                return;
            }

            foreach (var header in headers.Keys)
            {
                request.Headers.Add(header, headers[header]);
            }
        }
    }
}
