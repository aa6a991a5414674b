/*
 * Connect reply carrying server version, instance, flow-control interval, conflation, an
 * excessive-connection flag and a per-subscription entitlement limit. Unlike its siblings it
 * doesn't override ToString.
 */
using System;

namespace SelmeRen.Streamer.Message.Control
{
    public class ConnectResponse : ResponseMessage
    {
        public ConnectResponse()
        {
        }

        public string Version { get; set; }
        public int FlowControlCheckInterval { get; set; }
        public string ServerInstance { get; set; }
        public int ConflationMs { get; set; }
        public bool RejectExcessiveConnection { get; set; }
        public int MaxEntitlementsPerSubscription { get; set; }
    }
}
