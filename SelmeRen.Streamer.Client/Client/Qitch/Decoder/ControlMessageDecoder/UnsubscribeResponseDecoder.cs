/*
 * Decodes an unsubscribe response into an UnsubscribeResponse message: the code, reason and
 * request id from the fixed part, then a list of unsubscribed entitlements starting at
 * FIXED_LENGTH whose length comes from a count field.
 */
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
            return ControlMessageDefinition.UnsubscribeResponseDef.TYPEID;
        }

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new UnsubscribeResponse();

            // The code is read at the record start.
            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + ControlMessageDefinition.UnsubscribeResponseDef.REASON_OFFSET);
            res.RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.UnsubscribeResponseDef.REQUEST_ID_OFFSET);

            // decode unsubscribed symbols
            var numberOfEntitlements = Qitch.Int32(src, offset + ControlMessageDefinition.UnsubscribeResponseDef.NUMBER_OF_UNSUBSCRIBED_ENTITLEMENTS_OFFSET);

            res.Unsubscribed = DecodeEntitlements(src, offset + ControlMessageDefinition.UnsubscribeResponseDef.FIXED_LENGTH, numberOfEntitlements);

            return res;
        }

        private List<StreamEntitlement> DecodeEntitlements(byte[] src, int offset, int numberOfEntitlements)
        {
            // Rejects a negative count, or one larger than the number of whole entitlements that
            // fit between offset and the end of src, before the list is allocated; with 100 bytes
            // left and an entitlement length of 20, up to 5 pass.
            if (numberOfEntitlements < 0 || numberOfEntitlements > (src.Length - offset) / Qitch.ENTITLEMENT_LENGTH)
                throw new ArgumentOutOfRangeException("numberOfEntitlements");
            var res = new List<StreamEntitlement>(numberOfEntitlements);
            for (var i = 0; i < numberOfEntitlements; i++)
            {
                res.Add(Qitch.Entitlement(src, offset + i * Qitch.ENTITLEMENT_LENGTH));
            }
            return res;
        }

        #endregion
    }
}
