using System;
using System.Text;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    class StatsResponseDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public int Type()
        {
            return 109;
        }

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new StatsResponse();

            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + 4);
            res.RequestId = Qitch.Int32(src, offset + 44);
            res.NumberOfSubscribedSymbolsL1 = Qitch.Int32(src, offset + 48);
            res.NumberOfAvailableSymbolsL1 = Qitch.Int32(src, offset + 52);
            res.NumberOfSubscribedSymbolsL2 = Qitch.Int32(src, offset + 56);
            res.NumberOfAvailableSymbolsL2 = Qitch.Int32(src, offset + 60);
            res.NumberOfOpenedConnections = Qitch.Int32(src, offset + 64);
            res.NumberOfAvailableConnections = Qitch.Int32(src, offset + 68);

            return res;
        }

        #endregion
    }
}
