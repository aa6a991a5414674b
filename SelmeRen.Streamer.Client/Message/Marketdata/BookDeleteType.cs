using System;

namespace SelmeRen.Streamer.Message.Marketdata
{
    /// <summary>
    /// Obsolete with no message or error flag, so uses still compile, with a warning only.
    /// </summary>
    [Obsolete()]
    public enum BookDeleteType
    {
        ORDER, /** single order **/
        PREVIOUS, /** all orders prior to order specified **/
        ALL,/** all orders **/
        AFTER /** all orders at and after order specified **/
    }
}
