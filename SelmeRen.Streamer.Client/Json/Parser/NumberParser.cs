using System;

namespace SelmeRen.Streamer.Json.Parser {
    /// <summary>
    /// Number parser for parsing numbers in buffers.
    /// </summary>
    /// <remarks>
    /// <para>Format follows JSON: http://www.json.org/</para>
    /// <para>
    /// <code>number = int frac? exp?</code>
    /// </para>
    /// <para>
    /// <code>int = '-'? ( '0' | ('1'-'9' digit*) )</code>
    /// </para>
    /// <para>
    /// <code>frac = '.' digit+</code>
    /// </para>
    /// <para>
    /// <code>exp = ('e'|'E') ('-'|'+')? digit+</code>
    /// </para>
    /// <para>
    /// <code>digit = '0'-'9'</code>
    /// </para>
    /// <para>
    /// Parse algoritm: Buffer numbers, parition into integral, fractional and exponent parts.
    /// Use approximations that make most sense.
    /// </para>
    /// </remarks>
    internal class NumberParser {

        private const char MINUS = '-';
        private const char DOT = '.';
        private const char PLUS = '+';

        /// <summary>
        /// Powers of ten.
        /// </summary>
        private static readonly long[] DECPOW =
            new long[] {
                (long) Math.Pow(10, 0),
                (long) Math.Pow(10, 1),
                (long) Math.Pow(10, 2),
                (long) Math.Pow(10, 3),
                (long) Math.Pow(10, 4),
                (long) Math.Pow(10, 5),
                (long) Math.Pow(10, 6),
                (long) Math.Pow(10, 7),
                (long) Math.Pow(10, 8),
                (long) Math.Pow(10, 9),
                (long) Math.Pow(10, 10),
                (long) Math.Pow(10, 11),
                (long) Math.Pow(10, 12),
                (long) Math.Pow(10, 13),
                (long) Math.Pow(10, 14),
                (long) Math.Pow(10, 15),
                (long) Math.Pow(10, 16),
                (long) Math.Pow(10, 17),
                (long) Math.Pow(10, 18)
            };

        /// <summary>
        /// Characters being read.
        /// </summary>
        private char[] buffer;

        /// <summary>
        /// Start of numeral.
        /// </summary>
        private int start;

        /// <summary>
        /// End of numeral.
        /// </summary>
        private int end;

        /// <summary>
        /// Current position.
        /// </summary>
        private int pos;

        /// <summary>
        /// Current character.
        /// </summary>
        private char? c;

        /// <summary>
        /// Temporary buffer for integral part of numeral.
        /// </summary>
        private readonly char[] integer = new char[19];

        /// <summary>
        /// Temporary buffer for fractional part of numeral.
        /// </summary>
        private readonly char[] fraction = new char[19];

        /// <summary>
        /// Temporary buffer for exponent part of numeral.
        /// </summary>
        private readonly char[] exponent = new char[19];

        /// <summary>
        /// Construct number parser.
        /// </summary>
        internal NumberParser() {
        }

        /// <summary>
        /// Init number parser.
        /// </summary>
        /// <param name="buffer">input data</param>
        /// <param name="start">start of number in input (inclusive)</param>
        /// <param name="end">end of number in input (exclusive)</param>
        internal void Init(char[] buffer, int start, int end) {
            // Callers can reuse one parser for many numbers by calling Init again. Every field
            // that Parse reads is reset here. The digit buffers need no clearing because Parse
            // tracks their lengths in locals.
            if (buffer == null) {
                throw new ArgumentNullException("Buffer cannot be null");
            }
            if (buffer.Length == 0) {
                throw new ArgumentException("Buffer cannot be empty");
            }
            if (start < 0) {
                throw new ArgumentException("Start cannot be negative");
            }
            if (end < 0) {
                throw new ArgumentException("End cannot be negative");
            }
            if (end < start) {
                throw new ArgumentException("End cannot be smaller then start");
            }
            if (end == start) {
                throw new ArgumentException("End cannot be equal to start");
            }
            if (start >= buffer.Length) {
                throw new ArgumentException("Start outside buffer");
            }
            if (end > buffer.Length) {
                throw new ArgumentException("End outside buffer");
            }

            this.buffer = buffer;
            this.start = start;
            this.end = end;
            pos = start;
            // The checks above guarantee start < end <= buffer.Length, so this read is in range
            // and c starts non-null.
            c = this.buffer[pos];
        }

        /// <summary>
        /// Once pos reaches end, c becomes null and later calls do nothing, so lookahead never
        /// reads past end.
        /// </summary>
        private void Consume() {
            if (!c.HasValue) {
                return;
            }
            pos++;
            if (pos < end) {
                c = buffer[pos];
            }
            else {
                c = null;
            }
        }

        /// <summary>
        /// A null c (end of input) compares unequal to every character, so Is is always false at
        /// the end.
        /// </summary>
        private bool Is(char c) {
            return (this.c == c);
        }

        private bool EOI {
            get { return (c == null); }
        }

        /// <summary>
        /// Parse consumes the input, so each call needs a fresh Init. A second call on the same
        /// input sees end of input and fails with "at least one digit".
        /// </summary>
        internal void Parse(ref Number result) {
            if (buffer == null) {
                throw new InvalidOperationException("Input not set");
            }

            // BEGIN: Buffer partions
            bool minus = false;
            int integrallen = 0;
            int fractionallen = 0;
            bool exponentminus = false;
            int exponentlen = 0;

            // integer
            if (Is(MINUS)) {
                minus = true;
                Consume();
            }

            // At most 19 digits are buffered and the 19th is weighted by DECPOW[18], so integer
            // and DECPOW must keep the same length.
            while (IsDigit()) {
                if (integrallen == integer.Length) {
                    throw new JsonParseException("Number out of range");
                }
                integer[integrallen++] = c.Value;
                Consume();
            }

            // A lone "-" or a leading '.' reaches here with no digits and is rejected.
            if (integrallen == 0) {
                throw new JsonParseException("Number must have at least one digit");
            }

            // fraction
            if (Is(DOT)) {
                Consume();
                while (IsDigit()) {
                    if (fractionallen < DECPOW.Length - 1) { // digits past the 18th are dropped: 10^18 is the largest power here
                        fraction[fractionallen++] = c.Value;
                    }
                    Consume();
                }
                // "1." is rejected. "0.05" keeps its leading zero and gives fractionallen 2.
                if (fractionallen == 0) {
                    throw new JsonParseException("Fraction must have at least one digit");
                }
            }

            // exponent
            if (Is('e') || Is('E')) {
                Consume();
                if (Is(MINUS)) {
                    exponentminus = true;
                    Consume();
                }
                else if (Is(PLUS)) {
                    exponentminus = false;
                    Consume();
                }
                else {
                    // Default to +
                    exponentminus = false;
                }
                while (IsDigit()) {
                    exponent[exponentlen++] = c.Value;
                    Consume();
                }
                if (exponentlen == 0) {
                    throw new JsonParseException("Exponent must have at least one digit");
                }
            }

            // Anything left over, such as the 'a' in "12a" or a second '.', is reported with the
            // offending character and its position.
            if (!EOI) {
                throw new JsonParseException(c.Value, pos);
            }
            // END: Buffer partions

            // Calculate exponent
            long exponentvalue = 0;
            int exponentc = 0;
            for (int i = exponentlen - 1; i > -1; i--) {
                exponentvalue += ToByte(exponent[i]) * DECPOW[exponentc++];
            }

            // Calculate integral
            long integralvalue = 0;
            int integralc = 0;
            // Digits are summed from the last one, so the k-th digit from the right is weighted by
            // 10^k: "307" gives 7*1 + 0*10 + 3*100.
            for (int i = integrallen - 1; i > -1; i--) {
                integralvalue += ToByte(integer[i]) * DECPOW[integralc++];
            }
            if (integralvalue < 0 && (!minus || integralvalue != long.MinValue)) {
                // 19 digits past long.MaxValue wrap negative; of those, only -9223372036854775808 is a long
                throw new JsonParseException("Number out of range");
            }

            // Check different cases
            // Integral only
            if (fractionallen == 0) {
                if (exponentlen > 0) {
                    // XXXeYYY not supported
                    throw new JsonParseException("Scientific (e|E) notation not supported.");
                }
                result.Type = Number.TYPE.LONG;
                result.Long = integralvalue;
                if (minus) {
                    // For "-9223372036854775808", integralvalue has already wrapped to
                    // long.MinValue. Negating it wraps back to the same value in unchecked
                    // arithmetic, which is the intended result.
                    result.Long = -result.Long;
                }
                return;
            }

            // Calculate fraction
            long fractionalvalue = 0;
            int fractionalc = 0;
            for (int i = fractionallen - 1; i > -1; i--) {
                fractionalvalue += ToByte(fraction[i]) * DECPOW[fractionalc++];
            }

            // Integral and fraction only
            if (exponentlen == 0) {
                result.Type = Number.TYPE.DOUBLE;
                // After the loop fractionalc equals fractionallen, so the fraction is scaled by
                // its own digit count: "3.25" gives 3 + 25/100, and "0.05" gives 5/100.
                result.Double = integralvalue + ((double)fractionalvalue / DECPOW[fractionalc]);
                // The sign is applied only after combining, because both parts were accumulated as
                // non-negative magnitudes.
                if (minus) {
                    result.Double = -result.Double;
                }
                return;
            }

            // Integral, fraction and exponent
            if (exponentlen > 0) {
                // XXX.YYYeZZZ not supported
                throw new JsonParseException("Scientific (e|E) notation not supported.");
            }
        }

        /// <summary>
        /// A null c matches no case, so end of input is never a digit.
        /// </summary>
        private bool IsDigit() {
            switch (c) {
                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Parse buffers only characters that passed IsDigit, so the default branch is not reached
        /// from there.
        /// </summary>
        private static byte ToByte(char c) {
            switch (c) {
                case '0':
                    return 0;
                case '1':
                    return 1;
                case '2':
                    return 2;
                case '3':
                    return 3;
                case '4':
                    return 4;
                case '5':
                    return 5;
                case '6':
                    return 6;
                case '7':
                    return 7;
                case '8':
                    return 8;
                case '9':
                    return 9;
                default:
                    throw new JsonParseException("'{0}' not a digit", c);
            }
        }
    }
}
