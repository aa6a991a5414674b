/*
 * Turns a wrapped message into bytes by handing its sequence number and decoded stream message to
 * a BlockEncoder. Every other input yields null: a non-stream payload or another message type is
 * logged as a warning, a null message is not, and exceptions during encoding are logged rather
 * than thrown.
 */
using System;
using SelmeRen.Streamer.Client.Qitch.Encoder;
using SelmeRen.Streamer.Logging;
using SelmeRen.Streamer.SMessage;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Client.Qitch;

namespace SelmeRen.Streamer.Client.Qitch.Encoder
{
    class QitchEncoder
    {
        private static readonly Logger log = LoggerFactory.Get(typeof(QitchEncoder));

        private readonly BlockEncoder encoder;

        public QitchEncoder(BlockEncoder encoder)
        {
            // Rejecting a null encoder here lets Encode call it without a check.
            if (encoder == null) { throw new ArgumentException("Encoder cannot be null"); }

            this.encoder = encoder;
        }

        public byte[] Encode(IWrappedMessage msg)
        {

            try
            {
                if (msg is BinaryMessage)
                {
                    Object obj = ((BinaryMessage)msg).Decodedpayload();
                    if (obj is StreamMessage)
                    {
                        return encoder.Encode(msg.Sequencenumber(), 0, (StreamMessage)obj);
                    }
                    else
                    {
                        log.Warn("Skip binary message because it is not stream message");
                    }
                }
                else if (msg != null)
                {
                    log.Warn("Unsupported SMessage implementation {0}", msg.GetType().Name);
                }
            }
            catch (Exception e)
            {
                log.Warn("Problem encoding message. Reason {0}: ", e);
            }

            // Reached for a null message, a skipped message or a caught exception, so callers must
            // check for null.
            return null;
        }
    }
}
