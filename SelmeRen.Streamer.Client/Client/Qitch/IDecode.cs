/*
 * Decodes from a byte buffer using a caller-supplied State, returning an Int32 result.
 */
using SelmeRen.Streamer.Message;
using System;

namespace SelmeRen.Streamer.Client.Qitch
{
    interface IDecode
    {
        Int32 Decode(State state, Byte[] buffer);
    }
}
