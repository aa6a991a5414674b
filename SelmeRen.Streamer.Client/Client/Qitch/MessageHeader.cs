/*
 * Reads and writes a three-byte big-endian message header: a 16-bit length at 0 and a one-byte
 * type at 2, relative to the header start offset. Writers go through Convert, which throws
 * OverflowException for a length outside -32768..32767 or a type outside 0..255.
 */
using System;

namespace SelmeRen.Streamer.Client.Qitch
{
    class MessageHeader
    {
        public const int LENGTH_OFFSET = 0;
        public const int TYPE_OFFSET = 2;

        public const int LENGTH = 3;

        public static int Length(byte[] src, int offset)
        {
            return Bytes.Getshort(src, offset);
        }

        public static byte[] Length(byte[] dst, int offset, int val) 
        {
            return Bytes.Putshort(dst, offset, System.Convert.ToInt16(val));
        }

        public static int Type(byte[] src, int offset)
        {
            return src[offset + TYPE_OFFSET];
        }

        public static byte[] Type(byte[] dst, int offset, int val)
        {
            dst[offset + TYPE_OFFSET] = Convert.ToByte(val);
            return dst;
        }
    }
}
