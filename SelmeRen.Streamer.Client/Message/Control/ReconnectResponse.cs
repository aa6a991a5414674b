/*
 * Reconnect reply that extends the connect reply with a list of entitlements and a list of
 * exchange entitlement strings.
 */
using System.Collections.Generic;

namespace SelmeRen.Streamer.Message.Control
{
    internal class ReconnectResponse : ConnectResponse
    {
        public ReconnectResponse()
        {
        }

        public List<StreamEntitlement> Entitlements { get; set; }
        public List<string> ExchangeEntitlements { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
