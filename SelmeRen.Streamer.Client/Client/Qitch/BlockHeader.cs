/*
 * Reads and writes the fields of an eight-byte big-endian block header: a 16-bit length at byte 0,
 * a one-byte message count at 2, a reserved byte at 3 and a four-byte sequence at 4. Every method
 * takes the header's start offset in the buffer, and each writer returns the same array it filled.
 */
namespace SelmeRen.Streamer.Client.Qitch
{
    class BlockHeader
    {
        public const int LENGTH_OFFSET = 0;
        public const int MESSAGECOUNT_OFFSET = 2;
        public const int RESERVED_OFFSET = 3;
        public const int SEQUENCE_OFFSET = 4;

        public const int LENGTH = 8;
        public static byte[] Length(byte[] dst, int offset, int val) 
        {
            ushort length = System.Convert.ToUInt16(val);
            dst[offset] = (byte)(length >> 8);
            dst[offset + 1] = (byte)length;

            return dst;
        }

        public static int Length(byte[] src, int offset)
        {
            // The cast to ushort undoes the sign that Getshort gives, so bytes 0x80 0x00 read as
            // 32768 rather than -32768.
            return (ushort)Bytes.Getshort(src, offset);
        }

        public static byte[] Messagecount(byte[] dst, int offset, int val) 
        {
            dst[offset + MESSAGECOUNT_OFFSET] = System.Convert.ToByte(val);

            return dst;
        }

        public static byte Messagecount(byte[] src, int offset) 
        {
            return src[offset + MESSAGECOUNT_OFFSET];
        }

        public static byte[] Reserved(byte[] dst, int offset, byte val) 
        { 
            dst[offset + RESERVED_OFFSET] = val;

            return dst;
        }


       public static byte[] Sequence(byte[] dst, int offset, long val)
        {
            return Qitch.UInt32(dst, offset + SEQUENCE_OFFSET, val);
        }

       public static long Sequence(byte[] src, int offset)
        {
            return Qitch.UInt32(src, offset + SEQUENCE_OFFSET);
        }
    }
}
