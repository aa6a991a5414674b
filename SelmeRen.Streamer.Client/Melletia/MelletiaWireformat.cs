/*
 * Holds the field widths and null markers that the message decoders add up into byte offsets, and
 * decodes the scaled numeric formats. A price-type byte selects an entry in a shared divisor
 * table. A positive entry divides the raw integer, and a negative entry multiplies it by its
 * magnitude. Price reads the type byte directly before a 4-byte value. QMDecimal and QMLongDecimal
 * read the type byte from a separate offset and a 4- or 8-byte value. OrderReference joins
 * exchange code, order id and, for listed exchanges, mmid into one string key.
 */
namespace SelmeRen.Streamer.Melletia
{
    using System;
    using System.Collections.Generic;

    internal static partial class MelletiaWireformat
    {
        public static readonly int EXCODE_LENGTH        = 5;

        public static readonly int CURRENCY_LENGTH      = 3;

        public static readonly int LONG_LENGTH          = 8;

        public static readonly int DOUBLE_LENGTH        = 8;

        public static readonly int INT_LENGTH           = 4;

        public static readonly int SYMBOL_LENGTH        = 12;

        /// <summary>
        /// This is the number of extra bytes a symbol takes in the long format, so
        /// LONG_SYMBOL_LENGTH works out to 12 + 14 = 26.
        /// </summary>
        public static readonly int LONG_SYMBOL_LENGTH_ADJUSTMENT = 14;

        public static readonly int LONG_SYMBOL_LENGTH   = SYMBOL_LENGTH + LONG_SYMBOL_LENGTH_ADJUSTMENT;

        /// <summary>
        /// One price-type byte followed by a 4-byte integer, matching how Price.Double reads it.
        /// </summary>
        public static readonly int PRICE_LENGTH         = 5;

        public static readonly int MMID_LENGTH          = 4;

        public static readonly int ORDERID_LENGTH       = 21;

        public static readonly int LONG_ORDERID_LENGTH_ADJUSTMENT = 9;
        
        public static readonly int NOTE_LENGTH          = 50;

        public static readonly int ORDERSIDE_LENGTH     = 1;

        public static readonly int CONDITIONS_LENGTH    = 6;

        public static readonly int BYTE_LENGTH          = 1;

        /// <summary>
        /// Null marker used by SByteOrNull.
        /// </summary>
        private static readonly byte NULL_BYTE          = 0;

        /// <summary>
        /// Null marker that String and Char test against the first byte.
        /// </summary>
        private static readonly byte NULL_CHAR          = 255;

        private static readonly int NULL_INT            = int.MinValue;

        private static readonly long NULL_LONG          = long.MinValue;

        /// <summary>
        /// Indexed by a price-type byte and filled by LoadDivisors from each nested class's static
        /// constructor. Any slot not set there stays 0, and the readers return null for it.
        /// </summary>
        private static int[] DIVISORS;

        #region Price Type

        public static class Price
        {
            static Price()
            {
                LoadDivisors();
            }

            /// <summary>
            /// For example, type byte 'B' maps to 100, so raw 12345 gives 123.45. A space or 0 type
            /// byte, or one with no divisor, gives null.
            /// </summary>
            public static double? Double(byte[] buffer, int offset)
            {
                char priceType = Convert.ToChar(buffer[offset]);

                if (priceType == ' ' || priceType == 0)
                    return null;

                int divisor = DIVISORS[priceType];

                if (divisor == 0)
                    return null;

                int price = BitConverter.ToInt32(buffer, offset + 1);

                // A negative entry scales up instead: 'Z' is -10, so raw 5 gives 50.
                return divisor > 0 ? ((double)price) / divisor : ((double)price) * (-divisor);
            }
        }
        #endregion
        #region QMDecimal Type
        public static class QMDecimal
        {
            static QMDecimal()
            {
                LoadDivisors();
            }




            /// <summary>
            /// Same scaling as Price, but the type byte sits at typeOffset, apart from the 4-byte
            /// value at offset, as the quote decoder's size fields use it.
            /// </summary>
            public static double? Double(byte[] buffer, int offset, int typeOffset)
            {
                char priceType = Convert.ToChar(buffer[typeOffset]);

                if (priceType == ' ' || priceType == 0)
                    return null;

                int divisor = DIVISORS[priceType];

                if (divisor == 0)
                    return null;

                int price = BitConverter.ToInt32(buffer, offset);

                return divisor > 0 ? ((double)price) / divisor : ((double)price) * (-divisor);
            }
        }
        #endregion
        #region QMLongDecimal Type
        public static class QMLongDecimal
        {
            static QMLongDecimal()
            {
                LoadDivisors();
            }




            /// <summary>
            /// Same as QMDecimal but reads an 8-byte value; the result is still returned as a
            /// double.
            /// </summary>
            public static double? Double(byte[] buffer, int offset, int typeOffset)
            {
                char priceType = Convert.ToChar(buffer[typeOffset]);

                if (priceType == ' ' || priceType == 0)
                    return null;

                int divisor = DIVISORS[priceType];

                if (divisor == 0)
                    return null;

                long price = BitConverter.ToInt64(buffer, offset);

                return divisor > 0 ? ((double)price) / divisor : ((double)price) * (-divisor);
            }
        }
        #endregion



        /// <summary>
        /// Allocates a 256-slot table so that any byte value is a valid index. '0' to '8' give
        /// powers of two, 'A' to 'I' give powers of ten, '#' and '*' give 200 and 400, and 'R' to
        /// 'Z' are negative powers of ten that multiply instead of divide.
        /// </summary>
        private static void LoadDivisors()
        {
            DIVISORS = new int[256];

            DIVISORS['0'] = 1;
            DIVISORS['1'] = 2;
            DIVISORS['2'] = 4;
            DIVISORS['3'] = 8;
            DIVISORS['4'] = 16;
            DIVISORS['5'] = 32;
            DIVISORS['6'] = 64;
            DIVISORS['7'] = 128;
            DIVISORS['8'] = 256;

            DIVISORS['A'] = 10;
            DIVISORS['B'] = 100;
            DIVISORS['C'] = 1000;
            DIVISORS['D'] = 10000;
            DIVISORS['E'] = 100000;
            DIVISORS['F'] = 1000000;
            DIVISORS['G'] = 10000000;
            DIVISORS['H'] = 100000000;
            DIVISORS['I'] = 1000000000;

            DIVISORS['#'] = 200;
            DIVISORS['*'] = 400;

            DIVISORS['R'] = -1000000000;
            DIVISORS['S'] = -100000000;
            DIVISORS['T'] = -10000000;
            DIVISORS['U'] = -1000000;
            DIVISORS['V'] = -100000;
            DIVISORS['W'] = -10000;
            DIVISORS['X'] = -1000;
            DIVISORS['Y'] = -100;
            DIVISORS['Z'] = -10;
        }

        #region OrderReference Utility

        public static class OrderReference
        {
            /// <summary>
            /// Exchange codes whose keys also get mmid appended.
            /// </summary>
            private static readonly HashSet<string> USEMMID_EXCODES;

            static OrderReference()
            {
                USEMMID_EXCODES = new HashSet<string>();
                USEMMID_EXCODES.Add("TSX");
                USEMMID_EXCODES.Add("CDX");
                USEMMID_EXCODES.Add("TSVB");
                USEMMID_EXCODES.Add("TSXB");
                USEMMID_EXCODES.Add("CNQ");
                USEMMID_EXCODES.Add("PURE");
                USEMMID_EXCODES.Add("ALPHA");
            }

            /// <summary>
            /// A null orderid gives null. An excode in the set with a non-null mmid gets all three
            /// joined, so "TSX", "123", "AB" gives "TSX123AB". Any other case joins only excode and
            /// orderid.
            /// </summary>
            public static string Get(string excode, string orderid, string mmid)
            {
                if (orderid == null)
                {
                    return null;
                }
                else if (USEMMID_EXCODES.Contains(excode) && mmid != null)
                {
                    return excode + orderid + mmid;
                }
                else
                {
                    return excode + orderid;
                }
            }
        }
        #endregion
    }
}
