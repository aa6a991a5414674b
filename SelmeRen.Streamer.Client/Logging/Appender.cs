/*
 * Output sink receiving log entries from a Logger, raw trace data, and a close request.
 */
using System;

namespace SelmeRen.Streamer.Logging
{
    interface Appender
    {
        void Append(Logger log, LogLevel level, Exception e, string msg, params object[] args);
        void Trace(char[] data);
        void Close();
    }
}
