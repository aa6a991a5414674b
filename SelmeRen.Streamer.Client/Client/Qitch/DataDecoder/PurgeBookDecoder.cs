/*
 * Decodes a purge-book record, which carries only a locate code at the record start, into a
 * PurgeBook message.
 */
using System;
using SelmeRen.Streamer.Message.Marketdata;

namespace SelmeRen.Streamer.Client.Qitch.DataDecoder
{
    class PurgeBookDecoder : IDataDecoder
    {
        #region IDataDecoder Members

        public SelmeRen.Streamer.Message.StreamMessage Decode(byte[] src, int offset, int length)
        {
            var res = new PurgeBook();

            res.LocateCode = Qitch.Locatecode(src, offset);

            return res;
        }

        /// <summary>
        /// Reports the PurgeBookDef type id that this decoder pairs with.
        /// </summary>
        public int Type()
        {
            return MarketDataDefinition.PurgeBookDef.TYPEID;
        }

        #endregion
    }
}
