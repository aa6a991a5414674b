/*
 * Decodes a subscription response into a SubscribeResponse message with three variable-length
 * lists. The fixed part holds the code, reason, request id and three counts; after FIXED_LENGTH
 * come the entitlements, then the rejected symbols, then the invalid symbols, each list packed end
 * to end. Decode computes each list's start from the counts of the lists before it, and the
 * helpers check each count against the bytes left in src before reading.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SelmeRen.Streamer.Client.Qitch.MarketDataDefinition;
using SelmeRen.Streamer.Message;
using SelmeRen.Streamer.Message.Control;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    class SubscribeResponseDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public int Type()
        {
            return ControlMessageDefinition.SubscribeResponseDef.TYPEID;
        }

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new SubscribeResponse();

            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + ControlMessageDefinition.SubscribeResponseDef.REASON_OFFSET);
            res.RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.SubscribeResponseDef.REQUEST_ID_OFFSET);

            // decode subscribed entitlements
            var numberOfEntitlements = Qitch.Int32(src, offset + ControlMessageDefinition.SubscribeResponseDef.NUMBER_OF_ENTITLEMENTS_OFFSET);

            // decode invalid symbols
            var numberOfInvalidSymbols = Qitch.Int32(src, offset + ControlMessageDefinition.SubscribeResponseDef.NUMBER_OF_INVALID_SYMBOLS_OFFSET);

            // decode rejected symbols
            var numberOfRejectedSymbols = Qitch.Int32(src, offset + ControlMessageDefinition.SubscribeResponseDef.NUMBER_OF_REJECTED_SYMBOLS_OFFSET);

            // The lists are laid out as entitlements, rejected, invalid, which differs from the
            // order in which the counts are read. With 2 entitlements and 3 rejected symbols, the
            // invalid list starts at FIXED_LENGTH + 2 * ENTITLEMENT_LENGTH + 3 * SYMBOL_LENGTH.
            res.Subscribed = DecodeEntitlements(src, offset + ControlMessageDefinition.SubscribeResponseDef.FIXED_LENGTH, numberOfEntitlements);
            res.RejectedSymbols = DecodeSymbolList(src, offset + ControlMessageDefinition.SubscribeResponseDef.FIXED_LENGTH + numberOfEntitlements * Qitch.ENTITLEMENT_LENGTH, numberOfRejectedSymbols);
            res.InvalidSymbols = DecodeSymbolList(src, offset + ControlMessageDefinition.SubscribeResponseDef.FIXED_LENGTH + numberOfEntitlements * Qitch.ENTITLEMENT_LENGTH + numberOfRejectedSymbols * Qitch.SYMBOL_LENGTH, numberOfInvalidSymbols);

            return res;
        }

        /// <summary>
        /// Reads numberOfEntitlements fixed-size entitlements one after another from offset.
        /// </summary>
        private List<StreamEntitlement> DecodeEntitlements(byte[] src, int offset, int numberOfEntitlements)
        {
            CheckCount(src, offset, numberOfEntitlements, Qitch.ENTITLEMENT_LENGTH);
            var res = new List<StreamEntitlement>(numberOfEntitlements);
            for (var i = 0; i < numberOfEntitlements; i++)
            {
                res.Add(Qitch.Entitlement(src, offset + i * Qitch.ENTITLEMENT_LENGTH));
            }
            return res;
        }

        /// <summary>
        /// Follows the same pattern for fixed-width symbols.
        /// </summary>
        private List<string> DecodeSymbolList(byte[] src, int offset, int numberOfSymbols)
        {
            CheckCount(src, offset, numberOfSymbols, Qitch.SYMBOL_LENGTH);
            var res = new List<string>(numberOfSymbols);
            for (var i = 0; i < numberOfSymbols; i++)
            {
                res.Add(Qitch.Symbol(src, offset + i * Qitch.SYMBOL_LENGTH));
            }
            return res;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when count is negative or exceeds the number of items
        /// that fit between offset and the end of src; with 50 bytes left and an item size of 16,
        /// at most 3 items pass.
        /// </summary>
        private static void CheckCount(byte[] src, int offset, int count, int itemSize)
        {
            if (count < 0 || count > (src.Length - offset) / itemSize)
                throw new ArgumentOutOfRangeException("count");
        }

        #endregion
    }
}
