/*
 * String constants naming the two supported content types used in control messages.
 */
using System;

namespace SelmeRen.Streamer.Message.Control
{
    public static class MimeTypes
    {
        public const String MELLETIA = "application/melletia";
        public const String QITCH = "application/qitch";
    }
}
