using System.Text;

namespace SelmeRen.Streamer.Json.Parser {
    
    /// <summary>
    /// Number value. Value is computed "on demand" by calling number parser.
    /// </summary>
    internal class NumberValue {
        /// <summary>
        /// Number parser.
        /// </summary>
        private readonly NumberParser parser;

        /// <summary>
        /// Input data.
        /// </summary>
        private char[] buffer;

        /// <summary>
        /// Start of number in input (inclusive).
        /// </summary>
        private int start;

        /// <summary>
        /// End of number in input (exclusive).
        /// </summary>
        private int end;

        /// <summary>
        /// Flag telling whether value is valid or not.
        /// </summary>
        private bool valuevalid;

        /// <summary>
        /// Cached recently parsed value.
        /// </summary>
        private Number value;

        /// <summary>
        /// Create number value.
        /// </summary>
        internal NumberValue() {
            // One parser per value, reused on every Set.
            parser = new NumberParser();
        }

        /// <summary>
        /// Set content of string value in input to be parsed.
        /// </summary>
        /// <param name="buffer">data buffer with input</param>
        /// <param name="start">start of str value</param>
        /// <param name="end">end of str value</param>
        /// <returns>number value</returns>
        internal NumberValue Set(char[] buffer, int start, int end) {
            this.buffer = buffer;
            this.start = start;
            this.end = end;
            // A new Number means an instance returned before this Set is never handed to the
            // parser again, so it keeps its old content.
            value = new Number();
            // Clearing the flag makes the next Value read parse the new range.
            valuevalid = false;
            return this;
        }

        /// <summary>
        /// Get value, parsed on first access.
        /// </summary>
        public Number Value {
            get {
                // Parses at most once per Set. If Parse throws, the flag stays false and the next
                // read parses again.
                if (!valuevalid) {
                    // The buffer is held by reference, so its range must not change between Set
                    // and the first Value read.
                    parser.Init(buffer, start, end);
                    parser.Parse(ref value);
                    valuevalid = true;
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
            // Does not trigger parsing; before the first Value read it shows the empty Number.
            sb.Append(", value=").Append(value);
            sb.Append("}");
            return sb.ToString();
        }
    }
}
