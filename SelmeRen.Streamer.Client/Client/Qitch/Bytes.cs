/*
 * Static helpers that write and read 16-, 32- and 64-bit integers in big-endian order, most
 * significant byte first, at a given offset in a byte array. Writers return the array they filled,
 * so calls can be chained or returned directly. An array shorter than offset plus the value's
 * width makes indexing throw IndexOutOfRangeException.
 */
namespace SelmeRen.Streamer.Client.Qitch
{
    class Bytes
    {
        public static byte[] Putshort(byte[] dst, int offset, short val) 
        {
            dst[offset] = (byte)(val >> 8);
            dst[offset + 1] = (byte)(val);
            return dst;
        }

        public static short Getshort(byte[] src, int offset) 
        {
            // The high byte moves into bits 8 to 15 before the cast to short, so 0xFF 0xFE reads
            // as -2.
            return (short)(((src[offset] & 0xFF) << 8) | (src[offset + 1] & 0xFF));
        }

        public static byte[] Putint(byte[] dst, int offset, int val) 
        {
            dst[offset] = (byte)(val >> 24);
            dst[offset + 1] = (byte)(val >> 16);
            dst[offset + 2] = (byte)(val >> 8);
            dst[offset + 3] = (byte)(val);

            return dst;
        }

        /// <summary>
        /// Same byte layout as Putint; for 0xFFFFFFFF it writes FF FF FF FF.
        /// </summary>
        public static byte[] PutUInt(byte[] dst, int offset, uint val)
        {
            dst[offset] = (byte)(val >> 24);
            dst[offset + 1] = (byte)(val >> 16);
            dst[offset + 2] = (byte)(val >> 8);
            dst[offset + 3] = (byte)(val);

            return dst;
        }

        public static int Getint(byte[] src, int offset)
        {
            // Shifting the first byte into bits 24 to 31 sets the sign, so 0x80 0x00 0x00 0x01
            // reads as -2147483647.
            return (((src[offset] & 0xFF) << 24) |
                ((src[offset + 1] & 0xFF) << 16) |
                ((src[offset + 2] & 0xFF) << 8) |
                ((src[offset + 3] & 0xFF)));
        }

        public static byte[] Putlong(byte[] dst, int offset, long val) 
        {
            dst[offset] = (byte)(val >> 56);
            dst[offset + 1] = (byte)(val >> 48);
            dst[offset + 2] = (byte)(val >> 40);
            dst[offset + 3] = (byte)(val >> 32);
            dst[offset + 4] = (byte)(val >> 24);
            dst[offset + 5] = (byte)(val >> 16);
            dst[offset + 6] = (byte)(val >> 8);
            dst[offset + 7] = (byte)(val);

            return dst;
        }

        public static long Getlong(byte[] src, int offset) 
        {
            return (((long)(src[offset]) << 56) |
                ((long)(src[offset + 1] & 0xFF) << 48) |
                ((long)(src[offset + 2] & 0xFF) << 40) |
                ((long)(src[offset + 3] & 0xFF) << 32) |
                ((long)(src[offset + 4] & 0xFF) << 24) |
                ((long)(src[offset + 5] & 0xFF) << 16) |
                ((long)(src[offset + 6] & 0xFF) << 8) |
                ((long)(src[offset + 7] & 0xFF)));
        }
    }
}
