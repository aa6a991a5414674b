namespace SelmeRen.Streamer.Client.Qitch.ControlMessageDefinition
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
    internal class ConnectResponseDef
    {
        public const int TYPEID = 105;

        /// <summary>
        /// Offsets count from the start of the message body; the decoder adds its own offset to
        /// each. Reason has a fixed 40 bytes, 4..43. LENGTH is 66 + 4 = 70.
        /// </summary>
        public const int CODE_OFFSET = 0;
        public const int REASON_OFFSET = 4;
        public const int REQUEST_ID_OFFSET = 44;
        public const int VERSION_OFFSET = 48;
        public const int FLOW_CONTROL_CHECK_INTERVAL_OFFSET = 56;
        public const int SERVER_INSTANCE_OFFSET = 60;
        public const int CONFLATION_OFFSET = 61;
        public const int REJECT_EXCESSIVE_CONNECTION_OFFSET = 65;
        public const int MAX_ENTITLEMENTS_PER_SUBSCRIPTION_OFFSET = 66;
        public const int LENGTH = 70;
    }
}
