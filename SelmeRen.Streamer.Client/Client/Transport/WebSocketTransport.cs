namespace SelmeRen.Streamer.Client.Transport
{
    /// <summary>
    /// Named by Stream.AtmosphereTransportName; StreamerAPI.Create supports only HTTP streaming, so nothing creates it.
    /// </summary>
    internal class WebSocketTransport
    {
    }
}
