/*
 * Writes log entries and raw trace data to one file through a StreamWriter opened in the
 * constructor. Each method locks on the appender, so entries from different threads don't
 * interleave, and each flushes after writing so the file is current.
 */
using System;
using System.IO;

namespace SelmeRen.Streamer.Logging
{
    internal class FileAppender : Appender
    {
        private readonly StreamWriter writer;

        public FileAppender(string file)
        {
            writer = new StreamWriter(file);
        }

        public void Append(Logger log, LogLevel level, Exception e, string msg, params Object[] args)
        {
            lock (this)
            {
                if (writer == null) return;

                // Formatting runs only when args are given, so a message containing braces but no
                // args is written as is.
                var message = args != null && args.Length > 0 ? String.Format(msg, args) : msg;
                // Line layout: UTC time to the millisecond, the level in brackets, the logger name
                // in parentheses, then the message. An exception adds its type, its message and
                // its stack trace.
                writer.WriteLine("{0} [{1}] ({2}) {3}", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff"), level, log.Name, message);
                if (e != null)
                {
                    writer.WriteLine("{0}: {1}", e.GetType().Name, e.Message);
                    writer.WriteLine(e.StackTrace);
                }
                writer.Flush();
            }
        }

        public void Trace(char[] data)
        {
            lock (this)
            {
                if (writer == null) return;

                writer.Write(data);
                writer.Write('\n');
                writer.Flush();
            }
        }

        public void Close()
        {
            lock (this)
            {
                if (writer == null) return;

                writer.Flush();
                writer.Close();
                writer.Dispose();
            }
        }

    }
}
