/*
 * Byte offsets in a 48-byte type 10 body pairing a 26-byte symbol with its four-byte locate code
 * at 26. Five one-byte status and flag fields fill 39 to 44, between the three-byte currency ID
 * and the four-byte board lot size.
 */
namespace SelmeRen.Streamer.Client.Qitch.MarketDataDefinition
{
    class SymbolInfoDef
    {
        public const int TYPEID = 10;

        public const int SYMBOL_OFFSET = 0;
        public const int LOCATECODE_OFFSET = 26;
        public const int EXCODE_OFFSET = 30;
        public const int INSTRUMENTTYPE_OFFSET = 35;
        public const int CURRENCYID_OFFSET = 36;
        public const int HALTSTATUS_OFFSET = 39;    //m_HaltStatus
        public const int HALTINDICATOR_OFFSET = 40; //m_HaltIndicator
        public const int REGSHOSTATUS_OFFSET = 41;  //m_RegSHOStatus
        public const int PQE_OFFSET = 42;           //Plus Quoted Eligible
        public const int CAVEATEMPTOR_OFFSET = 43;  //Symbol metadata and warning flag
        public const int BOARDLOTSIZE_OFFSET = 44;

        public const int LENGTH = 48;
    }
}
