/*
 * Read-only view of a wrapped stream message: type, encoding and mimetype as chars, plus sequence
 * number, timestamp, id, and a string payload.
 */
using SelmeRen.Streamer.Message;
using System;
using System.Text;

namespace SelmeRen.Streamer.SMessage
{
    interface IWrappedMessage
    {
        char Type();
        long Sequencenumber();
        long Timestamp();
        int Id();
        char Encoding();
        char Mimetype();
        string Payload();
    }
}
