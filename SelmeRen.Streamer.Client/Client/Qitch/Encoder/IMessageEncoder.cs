/*
 * Like IDataEncoder but without a type code: sizes a message and writes it into a buffer at an
 * offset.
 */
using SelmeRen.Streamer.Message;
using System.Text;

namespace SelmeRen.Streamer.Client.Qitch.Encoder
{
    interface IMessageEncoder
    {
        int Length(StreamMessage data);
        byte[] Encode(byte[] dst, int offset, StreamMessage data);
    }
}
