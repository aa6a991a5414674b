/*
 * Exception for failed transport operations such as open, send or close; the fmt and args
 * constructor builds its message with string.Format.
 */
using System;

namespace SelmeRen.Streamer.Client.Transport
{
    public class TransportException : Exception
    {
        public TransportException()
        { }

        public TransportException(string message)
            : base(message)
        { }

        public TransportException(string fmt, params object[] args)
            : base(string.Format(fmt, args))
        { }

        public TransportException(string message, Exception cause)
            : base(message, cause)
        { }
    }
}
