/*
 * Decodes an exchange unsubscribe response. It reads the same three fields at the same offsets as
 * the subscribe response, using the ExchangeUnsubscribeResponseDef constants and type id.
 */
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// 44..47 - Int RequestId
    /// </summary>
    internal class ExchangeUnsubscribeResponseDecoder : IDataDecoder
    {
        public ExchangeUnsubscribeResponseDecoder()
        {
        }

        public int Type()
        {
            return ControlMessageDefinition.ExchangeUnsubscribeResponseDef.TYPEID;
        }

        /// <summary>
        /// For offset 0, the code is bytes 0 to 3, the reason starts at 4 and the request id at 44.
        /// </summary>
        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new ExchangeUnsubscribeResponse
            {
                Code = Qitch.Int32(src, offset) ,
                Reason = Qitch.Reason(src, offset + ControlMessageDefinition.ExchangeUnsubscribeResponseDef.REASON_OFFSET),
                RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.ExchangeUnsubscribeResponseDef.REQUEST_ID_OFFSET)
            };
            return res;
        }
    }
}
