using System;

namespace SelmeRen.Streamer.Client
{
    /// <summary>
    /// Used to wrap exceptions thrown in handler implementations.
    /// </summary>
    public class HandlerInvocationException : Exception
    {
        /// <summary>
        /// Internal, so only client code wraps handler failures; the original exception is kept as
        /// InnerException.
        /// </summary>
        internal HandlerInvocationException(Exception cause)
            : base("Exception in handler", cause)
        { }
    }
}
