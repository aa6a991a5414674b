/*
 * Subscribe reply listing the entitlements granted, plus separate lists of invalid and rejected
 * symbols; each list is null until set.
 */
using System;
using System.Collections.Generic;

namespace SelmeRen.Streamer.Message.Control
{
    public class SubscribeResponse : ResponseMessage
    {
        public SubscribeResponse()
        {
        }

        public List<StreamEntitlement> Subscribed {get;set;}
        public List<String> InvalidSymbols { get; set; }
        public List<String> RejectedSymbols { get; set; }

        public override string ToString()
        {
            return FMT.Fmt(this);
        }
    }
}
