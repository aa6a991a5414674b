/*
 * Serializes object graphs into JSON text appended to a caller's StringBuilder. Write hands the
 * value to one shared JsonStreamImpl. Its WriteValue handles null, enums, arrays and IDictionary
 * itself, and looks up every other value by its exact runtime type in a table of WriteType
 * delegates. The constructor fills that table for string, int, long, float, double and bool, and
 * Register adds or replaces entries, so other types must be registered before Write meets them.
 * Nested arrays and dictionaries recurse back through WriteValue, so every level uses the same
 * table and the same buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SelmeRen.Streamer.Json
{
    internal class JsonWriter
    {
        /// <summary>
        /// A writer emits one value's JSON into the stream. The built-in writers cast the stream to
        /// JsonStreamImpl to reach its Buffer, while registered writers can compose output through
        /// the JsonStream calls.
        /// </summary>
        public delegate void WriteType(object val, JsonStream stream);

        /// <summary>
        /// Structural calls that JsonStreamImpl turns into braces, brackets, colons and commas;
        /// islast must be true for the final member or element, otherwise a trailing comma is
        /// written.
        /// </summary>
        public interface JsonStream
        {
            void BeginObject();
            void Member(String name, Object value, bool islast);
            void EndObject();
            void BeginArray();
            void ArrayElement(Object value, bool islast);
            void EndArray();
        }
        
        /// <summary>
        /// Keyed by exact runtime type: a subclass or an interface implementation finds no entry
        /// unless it is registered itself.
        /// </summary>
        private readonly Dictionary<Type, WriteType> writers;
        /// <summary>
        /// A single stream instance is reused by every Write call and its Buffer is swapped per
        /// call, so one JsonWriter serves one write at a time.
        /// </summary>
        private readonly JsonStreamImpl stream;

        public JsonWriter()
        {
            this.writers = new Dictionary<Type, WriteType>();
            // Strings are quoted and escaped; member names in dictionaries also go through this
            // entry.
            this.writers[typeof(string)] = delegate(object v, JsonStream s)
                                               {
                                                   JsonStreamImpl stream = (JsonStreamImpl) s;
                                                   stream.Buffer.Append('"');
                                                   string val = (string) v;
                                                   val = EscapeInvalidJsonCharacters(val);
                                                   stream.Buffer.Append(val);
                                                   stream.Buffer.Append('"');
                                               };
            this.writers[typeof(int)] = delegate(object v, JsonStream s)
                                            {
                                                JsonStreamImpl stream = (JsonStreamImpl) s;
                                                stream.Buffer.Append((int)v);
                                            };
            this.writers[typeof(long)] = delegate(object v, JsonStream s)
                                            {
                                                JsonStreamImpl stream = (JsonStreamImpl) s;
                                                stream.Buffer.Append((long)v);
                                            };
            // Non-finite floats (NaN, infinities) have no JSON form, so they become null. Finite
            // ones use the invariant culture, so the decimal separator is always a dot: 1.5f gives
            // 1.5.
            this.writers[typeof(float)] = delegate(object v, JsonStream s)
                                              {
                                                  JsonStreamImpl stream = (JsonStreamImpl) s;
                                                  float val = (float) v;
                                                  stream.Buffer.Append(float.IsFinite(val) ? val.ToString(CultureInfo.InvariantCulture) : "null");
                                              };
            // Same rule as float: NaN and infinities become null, and finite values are written
            // with the invariant culture.
            this.writers[typeof(double)] = delegate(object v, JsonStream s)
                                               {
                                                   JsonStreamImpl stream = (JsonStreamImpl) s;
                                                   double val = (double) v;
                                                   stream.Buffer.Append(double.IsFinite(val) ? val.ToString(CultureInfo.InvariantCulture) : "null");
                                               };
            this.writers[typeof(bool)] = delegate(object v, JsonStream s)
                                             {
                                                 JsonStreamImpl stream = (JsonStreamImpl) s;
                                                 bool val = (bool) v;
                                                 stream.Buffer.Append(val ? "true" : "false");
                                             };
            this.stream = new JsonStreamImpl(this.writers);
        }

        private string EscapeInvalidJsonCharacters(string itemString)
        {
            int itemStringLength = itemString.Length;
            StringBuilder sb = new StringBuilder(itemStringLength + 4);
            if (itemString == null || itemString.Length == 0)
            {
                return String.Empty;
            }
            else
            {
                if (itemString != null)
                {
                    char c = '\0';

                    for (int iteration = 0; iteration < itemStringLength; iteration++)
                    {
                        c = itemString[iteration];

                        switch (c)
                        {
                            case '\\':
                                sb.Append("\\\\");
                                break;
                            case '\"':
                                sb.Append("\\");
                                sb.Append(c);
                                break;
                            case '\b':
                                sb.Append("\\b");
                                break;
                            case '\t':
                                sb.Append("\\t");
                                break;
                            case '\n':
                                sb.Append("\\n");
                                break;
                            case '\f':
                                sb.Append("\\f");
                                break;
                            case '\r':
                                sb.Append("\\r");
                                break;
                            default:
                                if (c < ' ') //unicode control character values are all less than space character (0x20)
                                {
                                    String t = "000" + String.Format("{0:X}", (int)c); //adding on bogus prefixes to ensure output number is always 4 digits
                                    sb.Append("\\u" + t.Substring(t.Length - 4));
                                }
                                else
                                {
                                    sb.Append(c);
                                }
                                break;
                        }
                    }
                }

                return sb.ToString();
            }
        }

        /// <summary>
        /// Adds or replaces the writer for exactly this type and returns this JsonWriter so
        /// registrations can be chained. Replacing typeof(string) also changes how member names are
        /// written.
        /// </summary>
        public JsonWriter Register(Type type, WriteType writer)
        {
            if (type == null) {
                throw new ArgumentException("Type cannot be null");
            }
            if (writer == null) {
                throw new ArgumentException("Writer cannot be null");
            }
            this.writers[type] = writer;
            return this;
        }

        /// <summary>
        /// A null top-level value is rejected even though nested nulls are written as null. Output
        /// is appended after whatever the buffer already holds.
        /// </summary>
        public void Write(Object value, StringBuilder buffer)
        {
            if (value == null) {
                throw new ArgumentException("Value cannot be null");
            }
            if (buffer == null) {
                throw new ArgumentException("Output buffer cannot be null");
            }
            // The buffer must be in place before WriteValue, because every stream method appends
            // to Buffer.
            stream.Buffer = buffer;
            stream.WriteValue(value);
        }

        private class JsonStreamImpl : JsonStream
        {
            private readonly Dictionary<Type, WriteType> writers;

            internal JsonStreamImpl(Dictionary<Type, WriteType> writers)
            {
                this.writers = writers;
            }

            /// <summary>
            /// Checks run in this order: null, enum, array, IDictionary, then the table lookup. An
            /// enum, array or dictionary therefore never reaches the table, even if a writer is
            /// registered for its type.
            /// </summary>
            internal void WriteValue(Object value) {
                if (value == null) {
                    Buffer.Append("null");
                } else if (value.GetType().IsEnum) {
                    // Enums are written by name through ToString and then quoted by the string
                    // writer: the value OR becomes "OR".
                    WriteValue(value.ToString());
                } else if (value.GetType().IsArray) {
                    Array arr = (Array) value;
                    BeginArray();
                    // For an empty array last is -1, so no element is marked last and the output
                    // is just [].
                    int last = arr.Length-1;
                    for (int i = 0; i < arr.Length; i++) {
                        ArrayElement(arr.GetValue(i), i == last);
                    }
                    EndArray();
                } else if (value is System.Collections.IDictionary) {
                    System.Collections.IDictionary dictionary = (System.Collections.IDictionary) value;
                    BeginObject();
                    // Keys are copied out first and named through ToString, so a key 5 becomes the
                    // member name "5". The order follows the dictionary's own enumeration.
                    Object[] keys = dictionary.Keys.Cast<Object>().ToArray();
                    int last = keys.Length - 1;
                    for (int i = 0; i < keys.Length; i++) {
                        string key = keys[i].ToString();
                        Object v = dictionary[keys[i]];
                        Member(key, v, i == last);
                    }
                    EndObject();
                } else {
                    WriteType writeType;
                    // TryGetValue leaves writeType null when there is no entry, and the next check
                    // turns that into a JsonException naming the type.
                    writers.TryGetValue(value.GetType(), out writeType);
                    if (writeType == null) {
                        throw new JsonException("No writer for type '{0}' available", value.GetType());
                    }
                    writeType(value, this);
                }
            }

            /// <summary>
            /// Set by JsonWriter.Write before each value; every method below appends to it, so it
            /// must be non-null first.
            /// </summary>
            internal StringBuilder Buffer { get; set; }

            public void BeginObject()
            {
                Buffer.Append('{');
            }

            /// <summary>
            /// Writes "name":value followed by a comma unless islast, and recurses through
            /// WriteValue for the value.
            /// </summary>
            public void Member(string name, Object value, bool islast)
            {
                writers[typeof(string)](name, this);
                Buffer.Append(':');
                WriteValue(value);
                if (!islast) {
                    Buffer.Append(',');
                }
            }

            public void EndObject()
            {
                Buffer.Append('}');
            }

            public void BeginArray()
            {
                Buffer.Append('[');
            }

            public void ArrayElement(Object value, bool islast)
            {
                WriteValue(value);                
                if (!islast) {
                    Buffer.Append(',');
                }
            }

            public void EndArray()
            {
                Buffer.Append(']');
            }
        }
    }
}
