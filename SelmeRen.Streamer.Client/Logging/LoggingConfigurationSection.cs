/*
 * Maps the streamer.logging configuration section to a level and a file name, which LoggerFactory
 * reads at start-up.
 */
using System;
using System.Configuration;

namespace SelmeRen.Streamer.Logging
{
    public class LoggingConfigurationSection : ConfigurationSection
    {
        public LoggingConfigurationSection()
        {
        }

        /// <summary>
        /// Both attributes are required, and the configuration system converts the level text into
        /// the LogLevel enum.
        /// </summary>
        [ConfigurationProperty("level", IsRequired = true)]
        public LogLevel Level
        {
            get { return (LogLevel)this["level"]; }
            set { this["level"] = value; }
        }

        [ConfigurationProperty("file", IsRequired = true)]
        public String File
        {
            get { return (string)this["file"]; }
            set { this["file"] = value; }
        }
    }
}
