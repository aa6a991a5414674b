/*
 * Sends stream messages as text over an ITransport: each message is encoded by a PayloadEncoder,
 * turned into a char array with Get() and passed to the transport with the caller's headers. The
 * base RequestHandler calls SendMessageWithId for request and response exchanges, while
 * SendAndForget sends without a request id.
 */
using static SelmeRen.Streamer.Client.Stream;
using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.Message;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Client.Request
{
    internal class TextRequestHandler : RequestHandler
    {
        private static Logger log = LoggerFactory.Get(typeof(TextRequestHandler));
        /// <summary>
        /// The factory is called twice, once per send path, so SendMessageWithId and SendAndForget
        /// each encode with their own encoder object.
        /// </summary>
        private readonly PayloadEncoder __send_encoder;
        private readonly PayloadEncoder __flow_encoder;

        public TextRequestHandler(int responseTimeout, ITransport transport, Factory<PayloadEncoder> encoderfactory)
            : base(responseTimeout, transport)
        {
            __send_encoder = encoderfactory();
            __flow_encoder = encoderfactory();
        }

        public override void SendAndForget(StreamMessage message, Dictionary<string, string> headers)
        {
            var text = __flow_encoder.Encode(message);
            TransportSend(text.Get(), headers);
        }

        protected override void SendMessageWithId(StreamMessage message, ushort requestid, Dictionary<string, string> headers)
        {
            var text = __send_encoder.Encode(message);
            // The request id is set on the encoded result before Get() produces the characters to
            // send.
            text.Id = requestid;
            TransportSend(text.Get(), headers);
        }

        private void TransportSend(char[] text, Dictionary<string, string> headers)
        {
            transport.Send(text, headers);
        }
    }
}
