/*
 * Logger that routes each call to the current appender of a shared LoggerConfig, filtering by
 * level. Each logging call holds the shared read lock for both the check and the write. Several
 * threads can therefore log at once, while a config update from LoggerFactory waits for them to
 * finish. The Trace, Debug, Info, Warn and Error pairs all funnel into Log with their fixed level.
 */
using System;
using System.Linq;
using System.Threading;

namespace SelmeRen.Streamer.Logging
{
    internal class LoggerImpl : Logger
    {
        private readonly string _name;
        private readonly ReaderWriterLockSlim readerWriterLock;
        private volatile LoggerConfig _config;

        public LoggerImpl(string name, ReaderWriterLockSlim readerWriterLock)
        {
            _name = name;
            this.readerWriterLock = readerWriterLock;
        }

        public string Name
        {
            get { return _name; }
            // The setter discards its value, so the name given to the constructor never changes.
            private set { return; }
        }

        /// <summary>
        /// Must be set before any logging call, because Log reads _config without a null check;
        /// LoggerFactory.Get sets it right after construction.
        /// </summary>
        public LoggerConfig Config
        {
            get { return _config; }
            set { _config = value; }
        }

        public LogLevel Level
        {
            // Read without the lock; the volatile field in LoggerConfig keeps it current.
            get { return Config.CurrentLevel(); }
        }

        private void Log(LogLevel level, Exception e, string msg, params object[] args)
        {
            readerWriterLock.EnterReadLock();
            try
            {
                // A message is skipped when the current level compares less than its level, so it
                // passes only when its level is at or below the current one in the enum's order.
                if (_config.CurrentLevel() < level)
                {
                    return;
                }
                // A config built with only a level has no appender, and logging then does nothing.
                if (Config.CurrentAppender() == null)
                {
                    return;
                }
                Config.CurrentAppender().Append(this, level, e, msg, args);
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
        }

        public void TraceData(char[] data)
        {
            readerWriterLock.EnterReadLock();
            try
            {
                // Raw data is written only when the current level is exactly TRACE, not merely at
                // or past it.
                if (_config.CurrentLevel() != LogLevel.TRACE)
                {
                    return;
                }
                if (Config.CurrentAppender() == null)
                {
                    return;
                }
                Config.CurrentAppender().Trace(data);
            }
            finally
            {
                readerWriterLock.ExitReadLock();
            }
        }

        public void Trace(string msg, params object[] args)
        {
            Log(LogLevel.TRACE, null, msg, args);
        }

        public void Trace(Exception e, string msg, params object[] args)
        {
            Log(LogLevel.TRACE, e, msg, args);
        }

        public void Debug(string msg, params object[] args)
        {
            Log(LogLevel.DEBUG, null, msg, args);
        }

        public void Debug(Exception e, string msg, params object[] args)
        {
            Log(LogLevel.DEBUG, e, msg, args);
        }

        public void Info(string msg, params object[] args)
        {
            Log(LogLevel.INFO, null, msg, args);
        }

        public void Info(Exception e, string msg, params object[] args)
        {
            Log(LogLevel.INFO, e, msg, args);
        }

        public void Warn(string msg, params object[] args)
        {
            Log(LogLevel.WARN, null, msg, args);
        }

        public void Warn(Exception e, string msg, params object[] args)
        {
            Log(LogLevel.WARN, e, msg, args);
        }

        public void Error(string msg, params object[] args)
        {
            Log(LogLevel.ERROR, null, msg, args);
        }

        public void Error(Exception e, string msg, params object[] args)
        {
            Log(LogLevel.ERROR, e, msg, args);
        }
    }
}
