/*
 * Defines a pluggable transport: callers assign text, byte, error and end-of-stream handlers, then
 * Open a URL with headers, Send text or bytes, and Close. IsBinary reports whether the transport
 * carries bytes rather than text.
 */
using System;
using SelmeRen.Streamer.Logging;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Client.Transport
{
    internal delegate void OnText(char[] text);
    internal delegate void OnBytes(byte[] bytes);
    /// <summary>
    /// Internal to the Transport namespace and distinct from the public OnError delegate declared
    /// in SelmeRen.Streamer.Client.
    /// </summary>
    internal delegate void OnError(Exception cause);
    internal delegate void OnEndOfStream();

    interface ITransport
    {
        /// <summary>
        /// Handlers are write-only properties, so callers can assign them but never read them back.
        /// </summary>
        OnText OnText { set;}
        OnBytes OnBytes { set;}
        OnError OnError { set;}
        OnEndOfStream OnEndOfStream { set;}

        void Open(string url, Dictionary<string,string> headers);
        void Send(char[] text, Dictionary<string,string> headers);
        void Send(byte[] bytes, Dictionary<string,string> headers);
        void Close(Dictionary<string,string> headers);
        bool IsBinary();
        string getAtmosphereTrackingId();
    }
}
