/*
 * Holds a logging level and an appender twice: as defaults fixed at construction, and as current
 * values that can be changed and later reset. The current fields are volatile so readers on other
 * threads see updates. Replacing or resetting the appender closes the outgoing one unless it is
 * the default, so the default appender stays open for reuse.
 */
using System;

namespace SelmeRen.Streamer.Logging
{
    internal class LoggerConfig
    {
        private readonly LogLevel defaultLevel;
        private readonly Appender defaultAppender;

        private volatile LogLevel currentLevel;
        private volatile Appender currentAppender;
        
        public LoggerConfig(LogLevel level) : this(level, null) { }

        public LoggerConfig(LogLevel level, Appender appender)
        {
            defaultLevel = level;
            defaultAppender = appender;

            currentLevel = level;
            currentAppender = appender;
        }

        public LogLevel CurrentLevel()
        {
            return currentLevel;
        }

        public void LogLevel(LogLevel value)
        {
            currentLevel = value;
        }

        public Appender CurrentAppender()
        {
            return currentAppender;
        }

        public void CurrentAppender(Appender value)
        {
            currentAppender = value;
        }

        public void UpdateCurrent(LogLevel level)
        {
            currentLevel = level;
        }

        /// <summary>
        /// A null appender is rejected here, though the single-argument constructor and Reset can
        /// still leave the current appender null.
        /// </summary>
        public void UpdateCurrent(LogLevel level, Appender appender)
        {
            if (appender == null)
            {
                throw new ArgumentException("Appender cannot be null");
            }

            currentLevel = level;
            if (currentAppender != null && currentAppender != defaultAppender)
            {
                currentAppender.Close();
            }
            currentAppender = appender;
        }

        /// <summary>
        /// Restores both defaults. With the single-argument constructor the default appender is
        /// null, so after a reset nothing has an output.
        /// </summary>
        public void Reset()
        {
            currentLevel = defaultLevel;
            if (currentAppender != null && currentAppender != defaultAppender)
            {
                currentAppender.Close();
            }
            currentAppender = defaultAppender;
        }
    }
}
