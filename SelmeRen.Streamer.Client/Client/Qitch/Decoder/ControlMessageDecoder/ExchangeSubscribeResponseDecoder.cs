/*
 * Decodes an exchange subscribe response into its code, reason and request id, each read at offset
 * plus its ExchangeSubscribeResponseDef constant.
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
    internal class ExchangeSubscribeResponseDecoder : IDataDecoder
    {
        public ExchangeSubscribeResponseDecoder()
        {
        }

        public int Type()
        {
            return ControlMessageDefinition.ExchangeSubscribeResponseDef.TYPEID;

        }

        /// <summary>
        /// With offset 100, the code is read from 100, the reason from 104 and the request id from
        /// 144.
        /// </summary>
        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new ExchangeSubscribeResponse
            {
                Code = Qitch.Int32(src, offset),
                Reason = Qitch.Reason(src, offset + ControlMessageDefinition.ExchangeSubscribeResponseDef.REASON_OFFSET),
                RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.ExchangeSubscribeResponseDef.REQUEST_ID_OFFSET)
            };
            return res;
        }
    }
}
