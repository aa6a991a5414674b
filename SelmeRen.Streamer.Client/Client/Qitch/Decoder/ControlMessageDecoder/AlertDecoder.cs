using System;
using System.Text;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    class AlertDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new Alert();

            res.Symbol = Qitch.Symbol(src, offset);
            res.Timestamp = Qitch.Timestamp(src, offset + 26);
            res.InstrumentType = Qitch.Instrumenttype(src, offset + 34);
            res.AlertId = Qitch.Int64(src, offset + 35);
            res.TriggerValue = Qitch.Dec8double(src, offset + 43);

            return res;
        }

        public int Type()
        {
            return 17;
        }

        #endregion
    }
}
