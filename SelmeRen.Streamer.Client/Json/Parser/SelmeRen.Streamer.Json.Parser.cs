/*
 * Holds the state a streaming JSON parser reports for each element, plus the exception it raises
 * on malformed input with the offending character and position.
 */
using System;
using System.Text;
using SelmeRen.Streamer.SMessage;

namespace SelmeRen.Streamer.Json.Parser {
    /// <summary>
    /// Mutable record of one parse event; Clear puts every field back to its unset state, so one
    /// instance can be reused between events.
    /// </summary>
    internal class JsonElement {
        public enum JsonElementType : int {
            UNDEFIND /* initial state */,
            BEGIN_OBJECT,
            END_OBJECT,
            MEMBER,
            VALUE,
            BEGIN_ARRAY,
            END_ARRAY
        };

        public JsonElement() {
            Clear();
        }

        public JsonElementType Type { get; set; }
        public StringValue Name { get; set; }
        public int ArrayIndex { get; set; }
        public JSON.ValueType ValueType { get; set; }
        public object Value { get; set; }

        public void Clear() {
            Type = JsonElementType.UNDEFIND;
            Name = null;
            // -1 is below any valid index and marks that there is no array position.
            ArrayIndex = -1;
            ValueType = JSON.ValueType.UNDEFINED;
            Value = null;
        }
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append(this.GetType().Name);
            sb.Append("{");
            sb.Append("type=").Append(Type);
            sb.Append(", name=").Append(Name);
            sb.Append(", arrayindex=").Append(ArrayIndex);
            sb.Append(", valuetype=").Append(ValueType);
            sb.Append(", value=").Append(
                    Value);
            sb.Append("}");
            return sb.ToString();
        }
    }

    internal class JsonParseException : JsonException {
        public JsonParseException(char invalid, int pos) : base("Found invalid character '{0}' at {1}", invalid, pos) {
        }

        /// <summary>
        /// The arguments are passed as expected, pos, found to line up with placeholders {0}, {1}
        /// and {2}, so the message gives the expected character, then the position, then the
        /// character found.
        /// </summary>
        public JsonParseException(char expected, char found, int pos) : base("Expected '{0}' at {1} but found '{2}'", expected, pos, found) {
        }

        public JsonParseException(string fmt, params object[] args) : base(fmt, args) {
        }

        public JsonParseException(Exception cause, string fmt, params object[] args) : base(cause, fmt, args) {
        }
    }
}
