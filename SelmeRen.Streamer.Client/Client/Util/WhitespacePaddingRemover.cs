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
    internal abstract class WhitespacePaddingRemover
    {
        protected WhitespacePaddingRemover()
        {
            
        }

        /// <summary>
        /// Only space and '\n' count as padding, so in "\r\n" stripping stops at the '\r'.
        /// </summary>
        protected bool IsPadding(char c)
        {
            switch (c)
            {
                case ' ':
                    return true;
                case '\n':
                    return true;
                default:
                    return false;
            }
        }
    }
}
