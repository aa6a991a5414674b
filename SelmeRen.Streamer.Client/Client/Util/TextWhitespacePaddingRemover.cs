using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Logging;
using System;

namespace SelmeRen.Streamer.Client.Util
{
    /// <summary>
    /// Removes initial whitespace padding data while reading from server.
    /// </summary>
    /// <remarks>
    /// <para>During Handshake Streamer transport protocol sends a padding buffer in order
    /// to avoid proxy issues caused by too small initial response payload.</para>
    /// <para>Clients must discard this padding.</para>
    /// </remarks>
    internal class TextWhitespacePaddingRemover : WhitespacePaddingRemover
    {
        private static Logger log = LoggerFactory.Get(typeof(TextWhitespacePaddingRemover));
        private OnText onText;
        /// <summary>
        /// Once this is false it never becomes true again, so only padding at the very start of the
        /// stream is removed.
        /// </summary>
        private volatile bool isStillReadingPadding = true;

        public TextWhitespacePaddingRemover(OnText onText)
        {
            this.onText = onText;
        }

        public void OnText(char[] text)
        {

            // A chunk made entirely of padding leaves the flag true, so the next chunk is scanned
            // as well.
            if (isStillReadingPadding)
            {

                var padding = 0;
                foreach (var c in text)
                {
                    if (IsPadding(c))
                    {
                        padding++;
                    }
                    else
                    {
                        isStillReadingPadding = false;
                        break;
                    }
                }

                if (padding > 0)
                {
                    log.Debug("Skipped {0} whitespaces of {1} characters", padding, text.Length);
                }

                var stripedsize = text.Length - padding;
                // A chunk that is only padding is dropped, so the callback never receives an empty
                // array.
                if (stripedsize == 0)
                {
                    return;
                }

                // Copies what follows the padding. For example, "  {x}" has 5 chars and 2 of
                // padding, so 3 chars are passed on.
                var intout = new char[stripedsize];
                Array.Copy(text, padding, intout, 0, stripedsize);
                onText(intout);
            }
            else
            {
                onText(text);
            }
        }
    }
}
