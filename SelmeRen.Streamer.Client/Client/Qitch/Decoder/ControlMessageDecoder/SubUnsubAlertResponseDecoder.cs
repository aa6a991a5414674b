/*
 * Decodes the response to an alert subscribe or unsubscribe request into an AlertSubUnsubResponse
 * message: code, reason, request id and an operation string.
 */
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

            // The code sits at the record start.
            res.Code = Qitch.Int32(src, offset);
            res.Reason = Qitch.Reason(src, offset + ControlMessageDefinition.SubUnsubAlertResponseDef.REASON_OFFSET);
            res.RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.SubUnsubAlertResponseDef.REQUEST_ID_OFFSET);
            // The operation is read as an ASCII string of FIXED_OPERATION_LENGTH at its offset,
            // not as a single character.
            res.Operation = Qitch.AsciiString(src, offset + ControlMessageDefinition.SubUnsubAlertResponseDef.OPERATION_OFFSET, ControlMessageDefinition.SubUnsubAlertResponseDef.FIXED_OPERATION_LENGTH);

            return res;
        }

        public int Type()
        {
            return ControlMessageDefinition.SubUnsubAlertResponseDef.TYPEID;
        }

        #endregion
    }
}
