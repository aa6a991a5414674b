using SelmeRen.Streamer.Client.Transport;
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
    internal class ByteWhitespacePaddingRemover : WhitespacePaddingRemover
    {
        private OnBytes onBytes;
        private volatile bool isStillReadingPadding = true;

        public ByteWhitespacePaddingRemover(OnBytes onBytes)
        {
            this.onBytes = onBytes;
        }

        public void OnBytes(byte[] bytes)
        {
            // A chunk that decodes to only whitespace is dropped whole. Trim also counts tabs and
            // carriage returns, unlike IsPadding.
            if (isStillReadingPadding)
            {
                var stringBytes = System.Text.Encoding.UTF8.GetString(bytes);
                
                if(stringBytes.Trim().Length == 0)
                {
                    return;
                }
                // After the first chunk with content, every later chunk passes through unchanged,
                // including any whitespace.
                isStillReadingPadding = false;
                var padding = 0;
                // The loop stays in bounds because the check above found a non-whitespace
                // character. A multi-byte UTF-8 character has no byte equal to a space or newline,
                // so it is never counted as padding. For example, "\n\n{" skips 2 bytes and
                // forwards 1.
                while (IsPadding((char)bytes[padding]))
                {
                    padding++;
                }
                var remainingBytes = new byte[bytes.Length - padding];
                Array.Copy(bytes, padding, remainingBytes, 0, remainingBytes.Length);
                onBytes(remainingBytes);
            }
            else
            {
                onBytes(bytes);
            }
        }
    }
}
