/*
 * Strips leading spaces and newlines from a chunked text stream before passing chunks to the
 * callback. Once a non-padding character is seen, later chunks pass through unchanged.
 */
using System;
using SelmeRen.Streamer.Client.Transport;
using SelmeRen.Streamer.Logging;

namespace SelmeRen.Streamer.Client
{
    internal class WhitespacePaddingRemover
    {
        private static readonly Logger log = LoggerFactory.Get (typeof (WhitespacePaddingRemover));
        private OnText onText;
        /// <summary>
        /// Cleared at the first non-padding character and never reset, so only the start of the
        /// stream is stripped.
        /// </summary>
        private volatile bool isStillReadingPadding = true;

        public WhitespacePaddingRemover (OnText onText)
        {
            this.onText = onText;
        }


        public void OnText (char[] text)
        {
            if (isStillReadingPadding) {
                int paddingSize = 0;
                foreach (var c in text) {
                    if (IsPadding (c)) {
                        paddingSize++;
                    } else {
                        isStillReadingPadding = false;
                        break;
                    }
                }

                if (paddingSize > 0) {
                    log.Debug ("Skipped {0} whitespaces of {1} characters", paddingSize, text.Length);
                }

                var remainingChars = text.Length - paddingSize;
                
                // For " \nab", paddingSize is 2 and "ab" is forwarded; an all-padding chunk is
                // dropped and the flag stays set for the next chunk.
                if (remainingChars == 0) {
                    return;
                }

                var remainingText = new char[remainingChars];
                Array.Copy (text, paddingSize, remainingText, 0, remainingChars);

                onText (remainingText);

            } else {
                onText (text);
            }
        }

        /// <summary>
        /// Tabs and carriage returns are not padding and end the skipping.
        /// </summary>
        private static bool IsPadding (char c)
        {
            switch (c) {
            case '\n':
            case ' ':
                return true;
            }

            return false;
        }
    }
}
