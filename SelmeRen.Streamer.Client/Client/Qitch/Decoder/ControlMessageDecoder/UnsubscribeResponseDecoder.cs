using System;
using System.Collections.Generic;
using System.Text;
using SelmeRen.Streamer.Client.Qitch.MarketDataDefinition;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    class UnsubscribeResponseDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public int Type()
        {
            return 104;
        }

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new UnsubscribeResponse();

            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + 4);
            res.RequestId = Qitch.Int32(src, offset + 44);

            // decode unsubscribed symbols
            var numberOfEntitlements = Qitch.Int32(src, offset + 48);

            res.Unsubscribed = DecodeEntitlements(src, offset + 52, numberOfEntitlements);

            return res;
        }

        private List<StreamEntitlement> DecodeEntitlements(byte[] src, int offset, int numberOfEntitlements)
        {
            if (numberOfEntitlements < 0 || numberOfEntitlements > (src.Length - offset) / 28)
                throw new ArgumentOutOfRangeException("numberOfEntitlements");
            var res = new List<StreamEntitlement>(numberOfEntitlements);
            for (var i = 0; i < numberOfEntitlements; i++)
            {
                res.Add(Qitch.Entitlement(src, offset + i * 28));
            }
            return res;
        }

        #endregion
    }
}
