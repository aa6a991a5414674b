using System;
using System.Text;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    class SubUnsubAlertResponseDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new AlertSubUnsubResponse();

            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + 4);
            res.RequestId = Qitch.Int32(src, offset + 44);
            res.Operation = Qitch.AsciiString(src, offset + 48, 12);

            return res;
        }

        public int Type()
        {
            return 118;
        }

        #endregion
    }
}
