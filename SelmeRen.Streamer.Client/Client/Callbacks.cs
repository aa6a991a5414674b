/*
 * Declares the public callback delegates: a generic no-argument factory, stream-level handlers for
 * errors, messages and reconnects, market-data and control message handlers, and a state-change
 * notification.
 */
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message.Marketdata;
using System;

namespace SelmeRen.Streamer.Client
{
    public delegate T Factory<T>();

    public delegate void OnStreamError(Exception cause);
    public delegate void OnStreamMessage(StreamMessage message);
    public delegate void OnReconnect(String reconnectReason);
    /// <summary>
    /// Unlike OnReconnect, this receives the ConnectResponse alongside the reason text.
    /// </summary>
    public delegate void OnStreamReconnect(ConnectResponse reconnectResponse, String reconnectReason);

    public delegate void OnError(Exception e);
    public delegate void OnMessage(MarketdataMessage message);
    public delegate void OnCtrlMessage(CtrlMessage message);

    /// <summary>
    /// Passes both the previous and the new STATE so a handler can react to a specific transition.
    /// </summary>
    public delegate void OnStateChange(STATE oldValue, STATE newValue);
}
