/*
 * Character constants and classification helpers for the JSON grammar. `WS` and `DIGIT` test
 * single characters. `PredictValueType` guesses a value's type from its first character only,
 * which lets the pull parser label a member before the value itself is read.
 */
using System;

namespace SelmeRen.Streamer.Json {
    /// <summary>
    /// JSON support.
    /// </summary>
    internal static class JSON {
        /* http://json.org: */
        public const char BEGIN_OBJECT = '{';
        public const char END_OBJECT = '}';
        public const char BEGIN_ARRAY = '[';
        public const char END_ARRAY = ']';
        public const char COLON = ':';
        public const char QUOTE = '"';
        public const char COMMA = ',';
        public const char CHAR_ESCAPE = '\\';
        public const char WS_SPACE = ' ';
        public const char WS_TAB = '\t';
        public const char WS_CR = '\r';
        public const char WS_LF = '\n';
        public const string NULL = "null";
        public const string TRUE = "true";
        public const string FALSE = "false";

        /// <summary>
        /// Only the four JSON whitespace characters count here. Other Unicode whitespace, such as a
        /// non-breaking space, returns false and is therefore treated as content.
        /// </summary>
        public static bool WS(char c) {
            switch (c) {
                case WS_SPACE:
                case WS_TAB:
                case WS_CR:
                case WS_LF:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Accepts ASCII digits only. `char.IsDigit` would also accept other Unicode decimal
        /// digits, which JSON does not allow.
        /// </summary>
        public static bool DIGIT(char c) {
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
        /// Looks at one character and does not check the rest of the token. For example, 't' yields
        /// BOOL even if the text goes on as "tx", and '+' or '.' yield UNDEFINED because a JSON
        /// number must begin with '-' or a digit.
        /// </summary>
        public static ValueType PredictValueType(char c) {
            switch (c) {
                case QUOTE:
                    return ValueType.STRING;
                case '-':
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
                    return ValueType.NUMBER;
                case BEGIN_OBJECT:
                    return ValueType.OBJECT;
                case BEGIN_ARRAY:
                    return ValueType.ARRAY;
                case 't':
                case 'f':
                    return ValueType.BOOL;
                case 'n':
                    return ValueType.NULL;
            }
            return ValueType.UNDEFINED;
        }

        /// <summary>
        /// Possible JSON value types for a value.
        /// </summary>
        public enum ValueType {
            /// <summary>
            /// Returned for characters that cannot start a value. The parser also reports it for
            /// begin and end events, which carry no value.
            /// </summary>
            UNDEFINED,
            STRING,
            NUMBER,
            OBJECT,
            ARRAY,
            BOOL,
            NULL
        }
    }
}
