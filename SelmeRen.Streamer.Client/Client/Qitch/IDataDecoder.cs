/*
 * Contract for decoders that report a type code and build a StreamMessage from a byte range.
 */
using SelmeRen.Streamer.Message;
using System;

namespace SelmeRen.Streamer.Client.Qitch
{
    interface IDataDecoder
    {
        int Type();
        StreamMessage Decode(byte[] src, int offset, int length);
    }
}
