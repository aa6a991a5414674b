using System.Text;

namespace SelmeRen.Streamer.Json.Parser {
    /// <summary>
    /// A string value that concerts the string value in place/on-demand.
    /// </summary>
    internal class StringValue {
        /// <summary>
        /// Input data.
        /// </summary>
        private char[] buffer;
        /// <summary>
        /// Start of value, inclusive.
        /// </summary>
        private int start;
        /// <summary>
        /// End of value, exclusive.
        /// </summary>
        private int end;
        /// <summary>
        /// Value which will be lazily get or created.
        /// </summary>
        private string value;

        /// <summary>
        /// Create a string value.
        /// </summary>
        internal StringValue() {
        }

        /// <summary>
        /// Set value.
        /// </summary>
        /// <param name="buffer">input data</param>
        /// <param name="start">start of value, inclusive</param>
        /// <param name="end">end of value, exclusive</param>
        /// <returns>this, for chained API</returns>
        internal StringValue Set(char[] buffer, int start, int end) {
            // The buffer is kept by reference and copied only on the first Value read, so its
            // contents must stay unchanged until then.
            this.buffer = buffer;
            this.start = start;
            this.end = end;
            // Drops the string cached for the previous range.
            this.value = null;
            return this;
        }

        /// <summary>
        /// Get value.
        /// </summary>
        internal string Value {
            get {
                // Before any Set, Value is null rather than throwing.
                if (buffer == null) {
                    return null;
                }
                if (value == null) {
                    // Example: start=3, end=7 copies the 4 chars at indexes 3 to 6. With end equal
                    // to start the result is an empty string, which is cached like any other.
                    value = new string(buffer, start, end - start);
                }
                return value;
            }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetType().Name);
            sb.Append("{");
            sb.Append("start=").Append(start);
            sb.Append(", end=").Append(end);
            // Shows only the cached string, so this part is empty before the first Value read.
            sb.Append(", value=").Append(value);
            sb.Append("}");
            return sb.ToString();
        }
    }
}
