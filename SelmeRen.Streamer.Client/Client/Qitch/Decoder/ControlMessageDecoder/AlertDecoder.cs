/*
 * Decodes an alert record into an Alert message by reading fields at fixed AlertDef offsets; it
 * sits with the control decoders but builds a market-data Alert type.
 */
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

            // This record opens with a symbol string rather than a locate code, so the symbol is
            // read at offset itself.
            res.Symbol = Qitch.Symbol(src, offset);
            res.Timestamp = Qitch.Timestamp(src, offset + MarketDataDefinition.AlertDef.TIMESTAMP_OFFSET);
            res.InstrumentType = Qitch.Instrumenttype(src, offset + MarketDataDefinition.AlertDef.INSTRUMENTTYPE_OFFSET);
            res.AlertId = Qitch.Int64(src, offset + MarketDataDefinition.AlertDef.ALERTID_OFFSET);
            res.TriggerValue = Qitch.Dec8double(src, offset + MarketDataDefinition.AlertDef.TRIGGERVALUE_OFFSET);

            return res;
        }

        public int Type()
        {
            return MarketDataDefinition.AlertDef.TYPEID;
        }

        #endregion
    }
}
