using System;
using System.Text;

namespace SelmeRen.Streamer.Json.Parser
{
    /// <summary>
    /// Number which may be double or integer.
    /// </summary>
    internal class Number {

        /// <summary>
        /// Number type.
        /// </summary>
        internal enum TYPE {
            /// <summary>
            /// NULL is first, so a new Number has Type NULL, with Long and Double at 0, until a
            /// parser sets them.
            /// </summary>
            NULL,
            NAN,
            LONG,
            DOUBLE
        }

        /// <summary>
        /// Construct a number.
        /// </summary>
        internal Number() {
        }

        /// <summary>
        /// Get type of number.
        /// </summary>
        internal TYPE Type { get; set; }

        /// <summary>
        /// Get integral value.
        /// </summary>
        internal long Long { get; set; }

        /// <summary>
        /// Get floating point value.
        /// </summary>
        internal double Double { get; set; }

        /// <summary>
        /// Prints only the field that matches Type. The other field is ignored even if it holds a
        /// value.
        /// </summary>
        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetType().Name);
            sb.Append("{");
            sb.Append("type=").Append(Type);
            sb.Append(", value=");
            switch (Type) {
                case TYPE.NULL:
                    sb.Append("null");
                    break;
                case TYPE.NAN:
                    sb.Append("NaN");
                    break;
                case TYPE.LONG:
                    sb.Append(Long);
                    break;
                case TYPE.DOUBLE:
                    // StringBuilder.Append(double) uses the current culture, so the decimal
                    // separator may be a comma.
                    sb.Append(Double);
                    break;
            }
            sb.Append("}");
            return sb.ToString();
        }
    }
}
