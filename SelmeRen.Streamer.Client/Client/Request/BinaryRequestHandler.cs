/*
 * Encodes outgoing client messages into binary frames and hands them to the transport with the
 * caller's headers. Requests carrying an id are wrapped with that id and encoded by the main
 * encoder, which has encoders for subscribe, stats, exchange-subscribe and alert-subscribe
 * messages. Fire-and-forget sends are wrapped without an id and go through a second encoder set up
 * only for flow messages.
 */
using System;
using System.Collections.Generic;
using SelmeRen.Streamer.Client.Qitch.Encoder;
using SelmeRen.Streamer.Client.Qitch.Decoder;
using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.SMessage;
using DataEncoder = SelmeRen.Streamer.Client.Qitch.Encoder.DataEncoder;

namespace SelmeRen.Streamer.Client.Request
{
    class BinaryRequestHandler : RequestHandler
    {
        /// <summary>
        /// Encoder for id-carrying requests; each registered request type is paired with its own
        /// data encoder.
        /// </summary>
        private readonly QitchEncoder qitchEncoder;
        /// <summary>
        /// Separate encoder whose only registered type is FlowMessage; used by SendAndForget.
        /// </summary>
        private readonly QitchEncoder flowControlQitchEncoder;
        private readonly DecodedPayloadEncoder binaryPayloadEncoder;

        public BinaryRequestHandler(int responseTimeout, ITransport transport)
            : base(responseTimeout, transport)
        {
            this.qitchEncoder = new QitchEncoder(new BlockEncoder.Builder()
                .Encoder(
                    new MessageEncoder.Builder()
                    .Add(typeof(SubscribeRequest),  new DataEncoder.SubscribeMessageEncoder())
                    .Add(typeof(StatsMessage),      new DataEncoder.StatsMessageEncoder())
                    .Add(typeof(ExchangeSubscribeRequest),  new DataEncoder.ExchangeSubscribeMessageEncoder())
                    .Add(typeof(AlertSubscribeRequest),  new DataEncoder.SubUnsubAlertMessageEncoder())
                    .Build())
                .Build());

            this.flowControlQitchEncoder = new QitchEncoder(new BlockEncoder.Builder()
                .Encoder(
                    new MessageEncoder.Builder()
                    .Add(typeof(FlowMessage), new DataEncoder.FlowMessageEncoder())
                    .Build())
                .Build());

            this.binaryPayloadEncoder = new DecodedPayloadEncoder();
        }

        /// <summary>
        /// Wraps the message without a request id and encodes it with the flow-control encoder, so
        /// the message has to be of a type registered there, such as FlowMessage.
        /// </summary>
        public override void SendAndForget(StreamMessage message, Dictionary<String, String> headers)
        {
            IWrappedMessage payload = binaryPayloadEncoder.Encode(message);
            byte[] bytes            = this.flowControlQitchEncoder.Encode(payload);
            this.TransportSend(bytes, headers);
        }

        /// <summary>
        /// The request id is an unsigned 16-bit value, 0 to 65535, passed into the wrapping step
        /// before the main encoder turns the payload into bytes.
        /// </summary>
        protected override void SendMessageWithId(StreamMessage message, UInt16 requestid, Dictionary<String, String> headers)
        {
            IWrappedMessage payload = this.binaryPayloadEncoder.Encode(message, requestid);
            byte[] bytes            = this.qitchEncoder.Encode(payload);
            this.TransportSend(bytes, headers);
        }

        /// <summary>
        /// Single route to the transport shared by both send methods.
        /// </summary>
        private void TransportSend(byte[] bytes, Dictionary<String, String> headers)
        {
            this.transport.Send(bytes, headers);
        }
    }
}
