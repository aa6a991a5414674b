/*
 * Parses received text frames and builds outgoing ones. Set keeps the received char array as the
 * cached frame and pulls out the header values and a copy of the payload. The property setters
 * instead fill fields one at a time and clear that cache. The next Get then renders and caches a
 * new frame from the fields, so Get, PayloadOffset and PayloadLength reflect the rebuilt frame
 * after any setter, not the received one.
 */
using System;
using System.Globalization;
using System.Text;

namespace SelmeRen.Streamer.SMessage
{
    /// <summary>
    /// The values of an SMessage's encoding and mimetype fields.
    /// </summary>
    internal static class SMessageCodec
    {
        public static class Encoding
        {
            public const char NONE = 'N';
            public const char BASE64 = 'B';
        }

        public static class Mimetype
        {
            public const char JSON = 'J';
            public const char MELLETIA = 'M';
            public const char QITCH = 'Q';
        }
    }

    /// <summary>
    /// One text-format stream message: type|sequence|timestamp|id|encoding|mimetype|payload,
    /// the payload last and running to the end of the frame.
    /// </summary>
    internal class SMessage
    {
        public const char MESSAGE_TYPE_DEFAULT = 'D';
        private const char SEPARATOR = '|';
        private const int HEADER_FIELDS = 6;

        private char[] frame;
        private int payloadOffset;
        private long? sequenceNumber;
        private long? timestamp;
        private ushort? id;
        private char? encoding;
        private char? mimetype;
        private char[] payload;

        /// <summary>
        /// Each setter drops the cached frame, so after changing one field of a parsed message, Get
        /// rebuilds the whole frame from the fields and the payload copy kept by Set.
        /// </summary>
        public long? SequenceNumber { get { return sequenceNumber; } set { sequenceNumber = value; frame = null; } }
        public long? Timestamp { get { return timestamp; } set { timestamp = value; frame = null; } }
        public ushort? Id { get { return id; } set { id = value; frame = null; } }
        public char? Encoding { get { return encoding; } set { encoding = value; frame = null; } }
        public char? Mimetype { get { return mimetype; } set { mimetype = value; frame = null; } }
        public char[] Payload { set { payload = value; frame = null; } }

        /// <summary>Where the payload starts in <see cref="Get"/>.</summary>
        public int PayloadOffset { get { Get(); return payloadOffset; } }

        /// <summary>
        /// Get runs first and PayloadOffset then gets the same cached frame; for "D|1|2|3|N|J|{}"
        /// (length 14) the offset is 12 and the length 2.
        /// </summary>
        public int PayloadLength { get { return Get().Length - PayloadOffset; } }

        /// <summary>
        /// Parses a received frame into this instance; null resets it.
        /// </summary>
        public void Set(char[] raw)
        {
            sequenceNumber = null; timestamp = null; id = null;
            encoding = null; mimetype = null; payload = null; payloadOffset = 0;
            // The frame is stored before parsing, so after a FormatException Get still returns the
            // raw array while every field stays null.
            frame = raw;
            if (raw == null)
            {
                return;
            }

            // Only the first six separators end the header; any later '|' belongs to the payload,
            // so a payload "a|b" stays whole; the type in fields[0] is read but not kept.
            string[] fields = new string[HEADER_FIELDS];
            int start = 0;
            for (int i = 0; i < HEADER_FIELDS; i++)
            {
                int end = Array.IndexOf(raw, SEPARATOR, start);
                if (end < 0)
                {
                    throw new FormatException("Malformed SMessage: " + new string(raw));
                }
                fields[i] = new string(raw, start, end - start);
                start = end + 1;
            }

            sequenceNumber = fields[1].Length == 0 ? (long?)null : long.Parse(fields[1], CultureInfo.InvariantCulture);
            timestamp = fields[2].Length == 0 ? (long?)null : long.Parse(fields[2], CultureInfo.InvariantCulture);
            // An empty field gives null; text that is not a number throws FormatException, and an
            // id above 65535 throws OverflowException.
            id = fields[3].Length == 0 ? (ushort?)null : ushort.Parse(fields[3], CultureInfo.InvariantCulture);
            encoding = Char(fields[4]);
            mimetype = Char(fields[5]);
            payloadOffset = start;
            payload = new ArraySegment<char>(raw, start, raw.Length - start).ToArray(); // kept for a Get after a field is changed
        }

        /// <summary>
        /// The whole frame; for a message being built, made from its fields now.
        /// </summary>
        public char[] Get()
        {
            if (frame != null)
            {
                return frame;
            }

            // The type is always written as 'D', and a null field appends nothing; with only
            // SequenceNumber 5 set and no payload the frame is "D|5|||||" with payload offset 8.
            StringBuilder str = new StringBuilder();
            str.Append(MESSAGE_TYPE_DEFAULT).Append(SEPARATOR);
            str.Append(sequenceNumber).Append(SEPARATOR);
            str.Append(timestamp).Append(SEPARATOR);
            str.Append(id).Append(SEPARATOR);
            str.Append(encoding).Append(SEPARATOR);
            str.Append(mimetype).Append(SEPARATOR);
            payloadOffset = str.Length;
            if (payload != null)
            {
                str.Append(payload);
            }
            frame = new char[str.Length];
            str.CopyTo(0, frame, 0, str.Length);
            return frame;
        }

        /// <summary>
        /// Only the first character is kept, so "JX" gives 'J'.
        /// </summary>
        private static char? Char(string field)
        {
            return field.Length == 0 ? (char?)null : field[0];
        }
    }
}
