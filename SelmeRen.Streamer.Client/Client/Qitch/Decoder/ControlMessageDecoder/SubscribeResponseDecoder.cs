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
            return 103;
        }

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new SubscribeResponse();

            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + 4);
            res.RequestId = Qitch.Int32(src, offset + 44);

            // decode subscribed entitlements
            var numberOfEntitlements = Qitch.Int32(src, offset + 48);

            // decode invalid symbols
            var numberOfInvalidSymbols = Qitch.Int32(src, offset + 56);

            // decode rejected symbols
            var numberOfRejectedSymbols = Qitch.Int32(src, offset + 52);

            res.Subscribed = DecodeEntitlements(src, offset + 60, numberOfEntitlements);
            res.RejectedSymbols = DecodeSymbolList(src, offset + 60 + (int)numberOfEntitlements * 28, (int)numberOfRejectedSymbols);
            res.InvalidSymbols = DecodeSymbolList(src, offset + 60 + (int)numberOfEntitlements * 28 + (int)numberOfRejectedSymbols * 26, (int)numberOfInvalidSymbols);

            return res;
        }

        private List<StreamEntitlement> DecodeEntitlements(byte[] src, int offset, int numberOfEntitlements)
        {
            CheckCount(src, offset, numberOfEntitlements, 28);
            var res = new List<StreamEntitlement>(numberOfEntitlements);
            for (var i = 0; i < numberOfEntitlements; i++)
            {
                res.Add(Qitch.Entitlement(src, offset + i * 28));
            }
            return res;
        }

        private List<string> DecodeSymbolList(byte[] src, int offset, int numberOfSymbols)
        {
            CheckCount(src, offset, numberOfSymbols, 26);
            var res = new List<string>(numberOfSymbols);
            for (var i = 0; i < numberOfSymbols; i++)
            {
                res.Add(Qitch.Symbol(src, offset + i * 26));
            }
            return res;
        }

        private static void CheckCount(byte[] src, int offset, int count, int itemSize)
        {
            if (count < 0 || count > (src.Length - offset) / itemSize)
                throw new ArgumentOutOfRangeException("count");
        }

        #endregion
    }
}
