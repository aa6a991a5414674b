/*
 * Defines severity levels and the logger contract: a named logger with a level, one pair of
 * methods per severity (with and without an exception) taking a message and params arguments, plus
 * TraceData for raw characters.
 */
using System;

namespace SelmeRen.Streamer.Logging
{
    /// <summary>
    /// Members run from OFF (0) up to TRACE (5), each step more verbose than the last.
    /// </summary>
    public enum LogLevel
    {
        OFF,
        ERROR,
        WARN,
        INFO,
        DEBUG,
        TRACE
    }

    interface Logger
    {
        string Name { get; }
        LogLevel Level { get; }
        
        void TraceData(char[] data);
        void Trace(string msg, params object[] args);
        void Trace(Exception e, string msg, params object[] args);
        void Debug(string msg, params object[] args);
        void Debug(Exception e, string msg, params object[] args);
        void Info(string msg, params object[] args);
        void Info(Exception e, string msg, params object[] args);
        void Warn(string msg, params object[] args);
        void Warn(Exception e, string msg, params object[] args);
        void Error(string msg, params object[] args);
        void Error(Exception e, string msg, params object[] args);
    }
}
