using System;

namespace SelmeRen.Streamer.Json {
    /// <summary>
    /// JSON exception.
    /// </summary>
    internal class JsonException : Exception {
        /// <summary>
        /// Create exception with message.
        /// </summary>
        /// <param name="msg">message</param>
        public JsonException(string msg) : base(msg) {
        }

        /// <summary>
        /// Create exception with message and cause.
        /// </summary>
        /// <param name="msg">message</param>
        /// <param name="cause">cause</param>
        public JsonException(string msg, Exception cause) : base(msg, cause) {
        }

        /// <summary>
        /// Create json exception with message and formatted args attached.
        /// </summary>
        /// <param name="fmt">message to format</param>
        /// <param name="args">message argument</param>
        public JsonException(string fmt, params object[] args) : base(string.Format(fmt, args)) {
        }

        /// <summary>
        /// Create json exception with cause and formatted args attached.
        /// </summary>
        /// <param name="fmt">message to format</param>
        /// <param name="args">message argument</param>
        /// <param name="cause">cause</param>
        public JsonException(Exception cause, string fmt, params object[] args) : base(string.Format(fmt, args), cause) {
        }
    }
}
