/*
 * Converts control-message enums to and from the one-character and one-byte codes used on the
 * wire, each through a static switch.
 */
using SelmeRen.Streamer.Message.Control;

namespace SelmeRen.Streamer.Client.Util
{
    /// <summary>
    /// Translates Streamer protocol enumeration values to and from the java counterpart.
    /// </summary>
    internal class ControlMessageEnumValuesTranslator
    {

        public ControlMessageEnumValuesTranslator()
        {
        }

        /// <summary>
        /// Maps SUBSCRIBE to 'S' and UNSUBSCRIBE to 'U'; any other action gives a space instead of
        /// an error.
        /// </summary>
        internal static char FromActionType(ActionType action)
        {
            switch (action)
            {
                case ActionType.SUBSCRIBE:
                    return 'S';
                case ActionType.UNSUBSCRIBE:
                    return 'U';
                default:
                    return ' ';
            }
        }

        /// <summary>
        /// Reads only the byte at offset, so the caller must keep offset inside src; codes that are
        /// not listed, such as 0 or 5, give NA instead of throwing.
        /// </summary>
        internal static StreamEntitlementType ToEntitlementType(byte[] src, int offset)
        {
            switch (src[offset])
            {
                case 1:
                    return StreamEntitlementType.RT;
                case 2:
                    return StreamEntitlementType.RTN;
                case 3:
                    return StreamEntitlementType.RTB;
                case 4:
                    return StreamEntitlementType.DL;
                case 6:
                    return StreamEntitlementType.RTO;
                case 7:
                    return StreamEntitlementType.DLO;
                case 8:
                    return StreamEntitlementType.DLN;
                case 9:
                    return StreamEntitlementType.RTQ;
                default:
                    return StreamEntitlementType.NA;
            }
        }
    }
}
