/*
 * Decodes a statistics response into a StatsResponse message: a result code, reason and request
 * id, followed by subscription and connection counts, each read at a StatsResponseDef offset.
 */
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
            return ControlMessageDefinition.StatsResponseDef.TYPEID;
        }

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new StatsResponse();

            // The result code is the first field, at offset itself; the reason and request id
            // follow at their own offsets.
            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + ControlMessageDefinition.StatsResponseDef.REASON_OFFSET);
            res.RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.REQUEST_ID_OFFSET);
            // L1 and L2 counts come as subscribed/available pairs; the decoder copies them without
            // comparing the two.
            res.NumberOfSubscribedSymbolsL1 = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.NUMBER_OF_SUBSCRIBED_L1_OFFSET);
            res.NumberOfAvailableSymbolsL1 = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.NUMBER_OF_AVAILABLE_L1_OFFSET);
            res.NumberOfSubscribedSymbolsL2 = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.NUMBER_OF_SUBSCRIBED_L2_OFFSET);
            res.NumberOfAvailableSymbolsL2 = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.NUMBER_OF_AVAILABLE_L2_OFFSET);
            // The connection offsets are named without the _OFFSET suffix but are used the same
            // way.
            res.NumberOfOpenedConnections = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.NUMBER_OF_OPENED_CONNECTIONS);
            res.NumberOfAvailableConnections = Qitch.Int32(src, offset + ControlMessageDefinition.StatsResponseDef.NUMBER_OF_AVAILABLE_CONNECTIONS);

            return res;
        }

        #endregion
    }
}
