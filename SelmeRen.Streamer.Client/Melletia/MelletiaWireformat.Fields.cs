/*
 * Decodes single fields at a given offset of a raw message buffer and turns reserved marker values
 * into null. The markers are the private fields declared in the other part of this class.
 */
namespace SelmeRen.Streamer.Melletia
{
    using System;
    using System.Text;

    internal static partial class MelletiaWireformat
    {
        /// <summary>
        /// Only the first byte is tested for the 255 marker. Otherwise all length bytes are decoded
        /// as UTF-8, and whitespace at either end is trimmed.
        /// </summary>
        public static string String(byte[] buffer, int offset, int length)
        {
            if (buffer[offset] == NULL_CHAR)
            {
                return null;
            }
            else
            {
                return Encoding.UTF8.GetString(buffer, offset, length).Trim();
            }
        }

        /// <summary>
        /// Reinterprets the byte as signed and has no null marker, so byte 200 comes back as -56.
        /// </summary>
        public static sbyte SByteNoNull(byte[] buffer, int offset)
        {
            return (sbyte)buffer[offset];
        }

        /// <summary>
        /// Here 0 is the null marker, so a real zero can never be returned.
        /// </summary>
        public static sbyte? SByteOrNull(byte[] buffer, int offset)
        {
            if (buffer[offset] == NULL_BYTE)
            {
                return null;
            }
            else
            {
                return (sbyte)buffer[offset];
            }
        }

        public static char? Char(byte[] buffer, int offset)
        {
            if (buffer[offset] == NULL_CHAR)
            {
                return null;
            }
            else
            {
                return Convert.ToChar(buffer[offset]);
            }
        }

        /// <summary>
        /// Reads four bytes in the machine's byte order, with int.MinValue as the null marker.
        /// </summary>
        public static int? Int(byte[] buffer, int offset)
        {
            int value = BitConverter.ToInt32(buffer, offset);

            if (value == NULL_INT)
            {
                return null;
            }
            else
            {
                return value;
            }
        }

        /// <summary>
        /// Reads eight bytes in the machine's byte order, with long.MinValue as the null marker.
        /// </summary>
        public static long? Long(byte[] buffer, int offset)
        {
            long value = BitConverter.ToInt64(buffer, offset);

            if (value == NULL_LONG)
            {
                return null;
            }
            else
            {
                return value;
            }
        }
    }
}
