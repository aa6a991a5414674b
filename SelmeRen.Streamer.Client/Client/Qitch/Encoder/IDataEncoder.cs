/*
 * Contract for encoders that report a type code, compute a message's length and write it into a
 * byte array at an offset.
 */
using System;
using System.Text;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Encoder
{
    interface IDataEncoder
    {
        int Type();
        int Length(StreamMessage data);
        byte[] Encode(byte[] dst, int offset, StreamMessage data);
    }
}
