/*
 * Turns a connect-response payload into a ConnectResponse message. Type reports the id this
 * decoder handles. Decode reads each field with a Qitch helper at offset plus the matching
 * ConnectResponseDef constant, so the payload can sit anywhere inside a larger src buffer.
 */
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Message;

namespace SelmeRen.Streamer.Client.Qitch.Decoder.ControlMessageDecoder
{
    /// <summary>
    /// 0..3 - Int Code
    /// 4..43 - String Reason
    /// 44..47 - Int RequestId
    /// 48..55 - Version Version (8 bytes)
    /// 56..59 - Int FlowControlCheckInterval
    /// 60 - Byte ServerInstance
    /// 61..64 - Int Conflation
    /// 65 - Byte RejectExcessiveConnection
    /// 66..69 - Int MaxEntitlementsPerSubscription
    /// </summary>
    internal class ConnectResponseDecoder : IDataDecoder
    {
        public ConnectResponseDecoder()
        {
        }

        public int Type()
        {
            return ControlMessageDefinition.ConnectResponseDef.TYPEID;
        }

        /// <summary>
        /// Code is read at offset alone because CODE_OFFSET is 0. For a payload starting at offset
        /// 10, the request id is read at 54, the version at 58, the server instance byte at 70 and
        /// the max-entitlements value at 76.
        /// </summary>
        public StreamMessage Decode(byte[] src, int offset, int length)
        {
            var controlMessage = new ConnectResponse
            {
                Code = Qitch.Int32(src, offset),
                Reason = Qitch.Reason(src, offset + ControlMessageDefinition.ConnectResponseDef.REASON_OFFSET),
                RequestId = Qitch.Int32(src, offset + ControlMessageDefinition.ConnectResponseDef.REQUEST_ID_OFFSET),
                Version = Qitch.Version(src, offset + ControlMessageDefinition.ConnectResponseDef.VERSION_OFFSET),
                FlowControlCheckInterval = Qitch.Int32(src, offset + ControlMessageDefinition.ConnectResponseDef.FLOW_CONTROL_CHECK_INTERVAL_OFFSET),
                ServerInstance = Qitch.ServerInstance(src, offset + ControlMessageDefinition.ConnectResponseDef.SERVER_INSTANCE_OFFSET),
                ConflationMs = Qitch.Int32(src, offset + ControlMessageDefinition.ConnectResponseDef.CONFLATION_OFFSET),
                RejectExcessiveConnection = Qitch.Boolean(src, offset + ControlMessageDefinition.ConnectResponseDef.REJECT_EXCESSIVE_CONNECTION_OFFSET),
                MaxEntitlementsPerSubscription = Qitch.Int32(src, offset + ControlMessageDefinition.ConnectResponseDef.MAX_ENTITLEMENTS_PER_SUBSCRIPTION_OFFSET)
            };
            return controlMessage;
        }
    }
}
