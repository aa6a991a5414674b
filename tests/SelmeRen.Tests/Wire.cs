/*
 * Builds binary test input. A Wire owns a byte array and writes integers, scaled decimals, doubles
 * and padded ASCII at given offsets, and each write returns the same Wire so calls chain. Melletia
 * lays out a little-endian record, Block packs Wire payloads behind a big-endian Qitch header, and
 * Decode runs a QitchDecoder and flattens any blocks into their decoded StreamMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SelmeRen.Streamer.Client.Qitch;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.SMessage;

namespace SelmeRen.Tests
{
    /// <summary>Test helper: builds Qitch blocks and Melletia records field by field, and decodes Qitch blocks.</summary>
    internal class Wire
    {
        public readonly byte[] Bytes;
        private readonly bool bigEndian;

        public Wire(int length, bool bigEndian)
        {
            Bytes = new byte[length];
            this.bigEndian = bigEndian;
        }

        /// <summary>
        /// Writes the low width bytes of v, lowest byte first unless big-endian. Bits above width
        /// are dropped. For example, Int(0, 0x0102, 2) big-endian gives 0x01 then 0x02.
        /// </summary>
        public Wire Int(int offset, long v, int width = 4)
        {
            for (int i = 0; i < width; i++)
            {
                Bytes[offset + (bigEndian ? width - 1 - i : i)] = (byte)(v >> (8 * i));
            }
            return this;
        }

        public Wire Long(int offset, long v) { return Int(offset, v, 8); }
        /// <summary>
        /// Stores v times 10^8, rounded, as 8 bytes, so 1.5 becomes 150000000.
        /// </summary>
        public Wire Dec8(int offset, double v) { return Long(offset, (long)Math.Round(v * 100000000)); }
        /// <summary>
        /// Writes a 'D' byte, then v times 10^4 rounded as 4 bytes after it. For example, 189.53
        /// becomes 1895300.
        /// </summary>
        public Wire Price(int offset, double v) { Bytes[offset] = (byte)'D'; return Int(offset + 1, (long)Math.Round(v * 10000)); }
        /// <summary>
        /// BitConverter writes in the platform byte order and ignores the bigEndian flag.
        /// </summary>
        public Wire Double(int offset, double v) { BitConverter.GetBytes(v).CopyTo(Bytes, offset); return this; }
        public Wire Byte(int offset, int v) { Bytes[offset] = (byte)v; return this; }
        /// <summary>
        /// Pads with spaces to width. A longer string is not shortened and writes past the field.
        /// </summary>
        public Wire Ascii(int offset, string v, int width) { Encoding.ASCII.GetBytes(v.PadRight(width)).CopyTo(Bytes, offset); return this; }

        /// <summary>A Melletia record: type, exchange, currency, timestamp, symbol (short or long form), instrument type.</summary>
        public static Wire Melletia(int type, int length, string symbol, long timestamp, bool longSymbol = false)
        {
            // The long form widens the symbol field by 14 bytes and adds 0x80 to the type byte.
            // Fields sit at offsets 0 type, 1 exchange, 6 currency, 9 timestamp and 17 symbol,
            // with instrument type at 29 plus the extra width.
            int adjust = longSymbol ? 14 : 0;
            return new Wire(length + adjust, false).Byte(0, longSymbol ? type + 0x80 : type).Ascii(1, "NSD", 5).Ascii(6, "USD", 3)
                .Long(9, timestamp).Ascii(17, symbol, 12 + adjust).Byte(29 + adjust, 1);
        }

        /// <summary>A Qitch block of messages (type id, payload).</summary>
        public static byte[] Block(long sequence, params KeyValuePair<byte, Wire>[] messages)
        {
            // The header is 8 bytes and each message adds 3 bytes before its payload. For example,
            // one 30-byte payload makes 41 bytes, and the header records 33.
            Wire block = new Wire(8 + messages.Sum(m => 3 + m.Value.Bytes.Length), true);
            // Byte 3 stays zero. The message count fits in one byte and the sequence in four, so
            // larger values are cut.
            block.Int(0, block.Bytes.Length - 8, 2).Byte(2, messages.Length).Int(4, sequence);
            int p = 8;
            foreach (KeyValuePair<byte, Wire> m in messages)
            {
                block.Int(p, m.Value.Bytes.Length, 2).Byte(p + 2, m.Key);
                m.Value.Bytes.CopyTo(block.Bytes, p + 3);
                p += 3 + m.Value.Bytes.Length;
            }
            return block.Bytes;
        }

        public static KeyValuePair<byte, Wire> Message(byte type, Wire payload)
        {
            return new KeyValuePair<byte, Wire>(type, payload);
        }

        /// <summary>The messages that one read of these bytes gives, blocks expanded.</summary>
        public static List<StreamMessage> Decode(QitchDecoder decoder, byte[] bytes)
        {
            // Any entry that is not a BinaryMessage throws InvalidCastException at the cast.
            return decoder.Decode(bytes).SelectMany(w => w is MessageBlock ? ((MessageBlock)w).Messages() : new List<IWrappedMessage> { w })
                .Select(w => (StreamMessage)((BinaryMessage)w).Decodedpayload()).ToList();
        }
    }
}
