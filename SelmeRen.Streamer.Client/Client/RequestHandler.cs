/*
 * Sends one request at a time and blocks until a matching response arrives or the timeout passes,
 * and builds the auth and Atmosphere headers for requests. SendAndWait records the pending request
 * id, resets the wait handle, lets the subclass send the message, then waits. HandleResponse
 * stores an incoming response and signals the wait handle, but only when its id matches the
 * pending one. Only one id can be pending at a time, so a second caller that finds a nonzero id
 * gets an exception.
 */
using SelmeRen.Streamer.Client.Auth;
using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Message;
using System;
using System.Collections.Generic;
using System.Threading;
using Response = SelmeRen.Streamer.Message.Control.ResponseMessage;

namespace SelmeRen.Streamer.Client
{
    internal abstract class RequestHandler
    {
        private static Logger log = LoggerFactory.Get(typeof(RequestHandler));
        protected readonly EventWaitHandle responsereceived = new EventWaitHandle(false, EventResetMode.ManualReset);

        protected readonly object requestSendingLock = new object();

        /// <summary>
        /// Zero means no request is pending, and the compare-exchange in SendAndWait relies on
        /// that.
        /// </summary>
        protected volatile int pendingrequestid;

        protected volatile Response response;

        protected readonly ITransport transport;

        protected readonly int responseTimeout;

        protected RequestHandler(int responseTimeout, ITransport transport)
        {
            this.responseTimeout = responseTimeout;
            this.transport = transport;
        }

        public static void AddAuthHeader(Dictionary<string, string> headers, AuthToken token)
        {
            if (token == null)
            {
                return;
            }

            var headername = StreamerProtocol.AuthHttpHeaderName(token);
            if (headername == null)
            {
                return;
            }

            // A Token adds its Wmid in a second header next to the auth header.
            headers.Add(headername, token.Value);
            if (token is Token)
            {
                var wmidtoken = (Token)token;
                headers.Add(StreamerProtocol.HTTP_HEADER.X_STREAM_WMID, wmidtoken.Wmid);
            }
        }

        public static Dictionary<string, string> GetRequestHeaders(AuthToken authtoken, string trackingid)
        {
            var headers = new Dictionary<string, string>();
            AddAuthHeader(headers, authtoken);
            headers.Add(Atmosphere.AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRANSPORT, Atmosphere.AtmosphereProtocol.TRANSPORT.POLLING);
            headers.Add(Atmosphere.AtmosphereProtocol.HTTP_HEADER.X_ATMOSPHERE_TRACKING_ID, trackingid);
            return headers;
        }

        public void HandleResponse(Response msg)
        {
            // The id is cast to ushort because pending ids are given to SendAndWait as ushort; a
            // response for an earlier, timed-out request is logged and dropped here.
            var msgid = (ushort)msg.RequestId;
            if (msgid != pendingrequestid)
            {
                log.Error("Discarding unmatched response, expected {0} but received {1}", pendingrequestid, msgid);
                return;
            }

            log.Debug("Received response for {0}. ({1})", msgid, msg);
            this.response = msg;
            this.responsereceived.Set();
        }

        public abstract void SendAndForget(StreamMessage message, Dictionary<string, string> headers);

        public Response SendAndWait(StreamMessage message, ushort requestid, Dictionary<string, string> headers)
        {
            lock (requestSendingLock)
            {
                // Claims the pending slot in one atomic step only if it holds 0, so two callers
                // cannot both start waiting.
                var oldid = Interlocked.CompareExchange(ref pendingrequestid, requestid, 0);
                if (oldid != 0)
                {
                    throw new InvalidOperationException("Previous response pending");
                }

                try
                {
                    // Reset before sending, so a signal left from an earlier response cannot end
                    // this wait at once.
                    responsereceived.Reset();
                    SendMessageWithId(message, requestid, headers);
                    var signal = responsereceived.WaitOne(responseTimeout);
                    if (!signal)
                    {
                        throw new TimeoutException("No response received within timeout");
                    }

                    // Takes the response and clears the field in one step, so the same response is
                    // not returned twice.
                    return Interlocked.Exchange(ref response, null);
                }
                finally
                {
                    // Runs after success, timeout or a send exception, so the slot is always freed
                    // for the next request.
                    pendingrequestid = 0;
                }
            }
        }

        protected abstract void SendMessageWithId(StreamMessage message, ushort requestid, Dictionary<string, string> headers);
    }
}
