/*
 * Creates and caches one logger per Type, and all of them share a single LoggerConfig and a single
 * ReaderWriterLockSlim. The static constructor builds that config from the streamer.logging
 * configuration section. Loggers take the read lock while logging and the update methods take the
 * write lock, so an appender is never swapped or closed while a logger is writing to it. Because
 * the config object is shared, any update changes every logger at once.
 */
using System;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Logging
{
    internal static class LoggerFactory
    {
        private static readonly Dictionary<Type, Logger> loggers;
        private static LoggerConfig config;
        private static readonly System.Threading.ReaderWriterLockSlim readerWriterLock;

        static LoggerFactory()
        {
            loggers = new Dictionary<Type, Logger>();
            readerWriterLock = new System.Threading.ReaderWriterLockSlim();
            try
            {
                LoggingConfigurationSection section = (LoggingConfigurationSection) System.Configuration.ConfigurationManager.GetSection("streamer.logging");
                // Without a section, or without a file name, the level is OFF and no appender
                // exists, so nothing is written.
                if (section == null || String.IsNullOrEmpty(section.File))
                {
                    config = new LoggerConfig(SelmeRen.Streamer.Logging.LogLevel.OFF);
                }
                else
                {
                    config = new LoggerConfig(section.Level, new FileAppender(section.File));
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the configuration, including a file that can't be
                // opened, falls back to OFF after printing the reason to the console.
                Console.WriteLine("Exception intitializing logging. Reason {0}: {1}", ex.GetType().Name, ex.Message);
                config = new LoggerConfig(SelmeRen.Streamer.Logging.LogLevel.OFF);
            }
        }

        /// <summary>
        /// Returns the cached logger for the type, or creates one named after the type's short
        /// Name. The lock on the dictionary keeps two threads from creating two loggers for one
        /// type.
        /// </summary>
        public static Logger Get(Type key)
        {
            Logger log;
            lock (loggers)
            {
                loggers.TryGetValue(key, out log);
                if (log == null)
                {
                    LoggerImpl newLog = new LoggerImpl(key.Name, readerWriterLock);
                    newLog.Config = config;
                    loggers[key] = newLog;
                    log = newLog;
                }
            }
            return log;
        }

        internal static void UpdateLogLevel(LogLevel logLevel)
        {
            readerWriterLock.EnterWriteLock();
            try
            {
                config.UpdateCurrent(logLevel);
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// The new FileAppender is created inside the write lock before the swap. If opening the
        /// file throws, UpdateCurrent never runs and the old config stays in place.
        /// </summary>
        internal static void UpdateLogConfig(LogLevel logLevel, string file)
        {
            readerWriterLock.EnterWriteLock();
            try
            {
                config.UpdateCurrent(logLevel, new FileAppender(file));
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }

        internal static void ResetConfig()
        {
            readerWriterLock.EnterWriteLock();
            try
            {
                config.Reset();
            }
            finally
            {
                readerWriterLock.ExitWriteLock();
            }
        }
    }
}
