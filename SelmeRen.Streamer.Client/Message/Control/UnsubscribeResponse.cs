/*
 * Unsubscribe reply listing the entitlements removed, each a symbol and data type pair; its text
 * form comes from FMT.Fmt.
 */
using System.Collections.Generic;

namespace SelmeRen.Streamer.Message.Control
{
    public class UnsubscribeResponse : ResponseMessage
    {
        public UnsubscribeResponse()
        {
        }

        public List<StreamEntitlement> Unsubscribed { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
