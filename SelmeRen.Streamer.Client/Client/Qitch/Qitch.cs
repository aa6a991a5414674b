/*
 * Reads and writes fixed-width fields at given byte offsets in a binary message buffer. Integer
 * fields go through the Bytes helper, prices are fixed-point longs, and single-byte codes become
 * nullable enums either by direct cast or through the enum translators. Text fields have a fixed
 * width and are right-padded with spaces on write, and trailing spaces are stripped on read.
 * Several readers return null when the field would run past the end of the buffer or holds a
 * sentinel value. Writers fill the caller's array in place and return that same array, so calls
 * can be chained on one buffer.
 */
using System;
using System.Text;
using SelmeRen.Streamer.Message.Marketdata;
using SelmeRen.Streamer.Message.Control;
using SelmeRen.Streamer.Client.Util;

namespace SelmeRen.Streamer.Client.Qitch
{
    internal
      class Qitch
    {

    #region Constants

      /// <summary>
      /// The space byte fills the unused tail of every fixed-width text field on write, and
      /// GetLengthWithoutRightPadding strips it on read.
      /// </summary>
      public const byte ASCII_PADDING = 32;
      /// <summary>
      /// Asciichar reads a zero byte as "no character" and returns null.
      /// </summary>
      public const byte ASCII_NULL = 0;

      public const int ASCIICHAR_NULL = -1;
      /// <summary>
      /// Timestamp reads long.MinValue as an absent timestamp and returns null.
      /// </summary>
      public const long TIMESTAMP_NULL = long.MinValue;
      /// <summary>
      /// Conflation writes -1 when no conflation value is given.
      /// </summary>
      public const int CONFLATION_NULL = -1;

      public const int BYTE_LENGTH                = sizeof(byte); // 1
      public const int ASCIICHAR_LENGTH           = 1; // 1
      public const int SHORT_LENGTH               = sizeof(Int16); // 2
      public const int INT_LENGTH                 = sizeof(Int32); // 4
      public const int LONG_LENGTH                = sizeof(Int64); // 8
      public const int DOUBLE_LENGTH              = sizeof(Double); // 8
      public const int TIMESTAMP_LENGTH           = LONG_LENGTH; // 8  

      public const int LOCATECODE_LENGTH          = INT_LENGTH; // 4
      public const int MMID_LENGTH                = INT_LENGTH; // 4
      public const int ORDERID_LENGTH             = LONG_LENGTH; // 8
      public const int ORDERSIDE_LENGTH           = ASCIICHAR_LENGTH; // 1
      public const int ORDER_REFERENCE_LENGTH     = 43;
      public const int IMBALANCETYPE_LENGTH = ASCIICHAR_LENGTH; // 1
      public const int TICK_LENGTH                = ASCIICHAR_LENGTH; // 1
      public const int EXCODE_LENGTH              = 5; // 5;
      public const int CURRENCYID_LENGTH          = 3; // 3;
      public const int SYMBOL_LENGTH              = 26; // 26;
      public const int INSTRUMENTTYPE_LENGTH      = ASCIICHAR_LENGTH; // 1
      public const int RANGEINDICATOR_LENGTH      = ASCIICHAR_LENGTH; // 1     

      /// <summary>
      /// Prices are stored as longs with eight implied decimal places. For example, a stored
      /// 12345000000 is read by Dec8double as 123.45.
      /// </summary>
      public const int PRICE_DIVISOR              = 100000000;

      public const int NOTE_LENGTH                = 50;
      public const int REASON_LENGTH              = 40;

      public const int SERVER_INSTANCE_LENGTH     = BYTE_LENGTH;  // 1
      public const int VERSION_LENGTH             = 8;  // 8
      public const int MIMETYPE_LENGTH            = 20; // 20     
      public const int CONFLATION_LENGTH          = INT_LENGTH; // 4      
      public const int ACTION_LENGTH              = BYTE_LENGTH; // 1
      public const int MARKETDATATYPE_LENGTH      = BYTE_LENGTH; // 1     
      public const int ENTITLEMENTTYPE_LENGTH     = ASCIICHAR_LENGTH; // 1
      /// <summary>
      /// Matches the layout Entitlement reads: a 26-byte symbol, a 1-byte market data type and a
      /// 1-byte entitlement type, which add up to 28.
      /// </summary>
      public const int ENTITLEMENT_LENGTH         = 28; // 28
      public const int BOOLEAN_LENGTH             = BYTE_LENGTH; // 1

    #endregion

    #region Utility
    
      /// <summary>
      /// Any nonzero byte counts as true, not only 1.
      /// </summary>
      public static bool Boolean ( byte[] src, int offset ) {
        return src[ offset ] != 0;
      }
    
      /// <summary>
      /// Always writes exactly 1 or 0.
      /// </summary>
      public static byte[] Boolean ( byte[] dst, int offset, bool val ) {
        dst[ offset ] = ( byte ) ( val ? 1 : 0 );
        return dst;
      }

      public static int Int32 ( byte[] src, int offset ) {
        return Bytes.Getint ( src, offset );
      }



      public static byte[] Int32 ( byte[] src, int offset, int val ) {
        return Bytes.Putint ( src, offset, val );
      }
      
      /// <summary>
      /// Returns null both when the offset is past the end and when the byte is zero. Any other
      /// byte is cast to char as it is, with no check that it is ASCII.
      /// </summary>
      public static char? Asciichar ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        byte asciiChar = src[ offset ];
        return asciiChar == ASCII_NULL ? ( char? ) null : ( char ) asciiChar;
      }

      /// <summary>
      /// Convert.ToUInt32 throws OverflowException when val is negative or greater than
      /// uint.MaxValue, so only values from 0 to 4294967295 can be written.
      /// </summary>
      public static byte[] UInt32 ( byte[] dst, int offset, long val ) {
        return Bytes.PutUInt ( dst, offset, Convert.ToUInt32 ( val ) );
      }
      
      public static long UInt32 ( byte[] src, int offset ) {
      // The four bytes are read as a signed int and reinterpreted as unsigned before widening to
      // long, so the result is never negative. For example, bytes that read as -1 give 4294967295.
      return unchecked ( ( uint ) Bytes.Getint ( src, offset ) );
      }

      public static long Int64 ( byte[] src, int offset ) {
        return Bytes.Getlong ( src, offset );
      }

      public static double Dec8double ( byte[] src, int offset ) {
        return ( Bytes.Getlong ( src, offset ) ) / (double) PRICE_DIVISOR;
      }

      /// <summary>
      /// Reinterprets the raw byte as signed: 200 becomes -56, and 0 to 127 stay the same.
      /// </summary>
      public static sbyte Sbyte ( byte[] src, int offset ) {
        return ( sbyte ) src[ offset ];
      }

      public static byte Byte ( byte[] src, int offset ) {
        return src[ offset ];
      }
      
      public static byte[] Byte ( byte[] dst, int offset, byte val ) {
        dst[ offset ] = val;
        return dst;
      }

      public static long? Timestamp ( byte[] src, int offset ) {
        long val = Bytes.Getlong ( src, offset );
        return val != TIMESTAMP_NULL ? val : (long?) null;
      }
    
      public static int Locatecode ( byte[] src, int offset ) {
        return Bytes.Getint ( src, offset );
      }

      /// <summary>
      /// Returns null only when the whole 26-byte field would not fit in the buffer. For example,
      /// "ABC" followed by 23 spaces reads as "ABC". Trailing zero bytes are not stripped.
      /// </summary>
      public static string Symbol ( byte[] src, int offset ) {
        // catch in order to handle legacy data files (patching)
        if ( offset + SYMBOL_LENGTH > src.Length )
          return null;
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, SYMBOL_LENGTH ) );
      }
      
      public static byte[] Symbol ( byte[] dst, int offset, string val ) {
        return Asciistring ( dst, offset, val, SYMBOL_LENGTH );
      }
      
      public static string Note ( byte[] src, int offset ) {
        // catch in order to handle legacy data files (patching)
        if ( offset + NOTE_LENGTH > src.Length )
          return null;
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, NOTE_LENGTH ) );
      }

      public static string Excode ( byte[] src, int offset ) {
        // catch in order to handle legacy data files (patching)
        if ( offset + EXCODE_LENGTH > src.Length )
          return null;
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, EXCODE_LENGTH ) );
      }
      
      public static byte[] Excode ( byte[] dst, int offset, string val ) {
        return Asciistring ( dst, offset, val, EXCODE_LENGTH );
      }
      
      public static string Mmid ( byte[] src, int offset ) {
        // catch in order to handle legacy data files (patching)
        if ( offset + MMID_LENGTH > src.Length )
          return null;
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, MMID_LENGTH ) );
      }
      
      /// <summary>
      /// Unlike OrderIdLegacy, there is no bounds check here, so an offset too close to the end
      /// fails inside the Bytes helper.
      /// </summary>
      public static long OrderId ( byte[] src, int offset ) {
        return Int64 ( src, offset );
      }

      /// <summary>
      /// Returns null either when the 8 bytes don't fit or when the stored value is -1. Any other
      /// value comes back as its decimal text.
      /// </summary>
      public static string OrderIdLegacy(byte[] src, int offset)
      {
			// catch in order to handle legacy data files (patching)
			if ( offset + ORDERID_LENGTH > src.Length )
          return null;
        long orderIdVal = Int64 ( src, offset );
        return orderIdVal == -1 ? null : orderIdVal.ToString();
      }
      
      public static string Currencyid ( byte[] src, int offset ) {
        // catch in order to handle legacy data files (patching)
        if ( offset + CURRENCYID_LENGTH > src.Length )
          return null;
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, CURRENCYID_LENGTH ) );
      }
      
      /// <summary>
      /// Returns null only when the offset is past the end. What an unrecognized character maps to
      /// is decided by the translator.
      /// </summary>
      public static SelmeRen.Streamer.Message.Marketdata.Tick? Tick ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        char tickChar = Convert.ToChar ( src[ offset ] );
        return SelmeRen.Streamer.Client.Util.MarketdataEnumValuesTranslator.ToTick ( tickChar );
      }

      public static SelmeRen.Streamer.Message.Marketdata.ChangeType? BookOrderChangeType ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        var changeTypeChar = Convert.ToChar ( src[ offset ] );
        return SelmeRen.Streamer.Client.Util.MarketdataEnumValuesTranslator.ToChangeType ( changeTypeChar );
      }
      
      public static SelmeRen.Streamer.Message.Marketdata.OrderSide? Orderside ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        char orderSideChar = Convert.ToChar ( src[ offset ] );
        return SelmeRen.Streamer.Client.Util.MarketdataEnumValuesTranslator.ToOrderSide ( 
          orderSideChar );
      }

      public static SelmeRen.Streamer.Message.Marketdata.RangeIndicator? Rangeindicator ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        char asciichar = Convert.ToChar ( src[ offset ] );
        return SelmeRen.Streamer.Client.Util.MarketdataEnumValuesTranslator.ToRangeIndicator ( 
          asciichar );
      }
      
      /// <summary>
      /// The character code becomes the enum value directly, with no translator and no check that
      /// it is a defined member.
      /// </summary>
      public static SelmeRen.Streamer.Message.Marketdata.InstrumentType? Instrumenttype ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        return ( SelmeRen.Streamer.Message.Marketdata.InstrumentType ) Convert.ToChar ( src[ offset ] );
      }

      public static SelmeRen.Streamer.Message.Marketdata.ImbalanceType? Imbalancetype ( byte[] src, int offset ) {
        if ( offset >= src.Length )
          return null;
        // Unlike Instrumenttype, this casts the raw byte with no char conversion, and it does not
        // check for a defined member either.
        return ( SelmeRen.Streamer.Message.Marketdata.ImbalanceType ) src[ offset ];
      }

      /// <summary>
      /// Orderreference, Reason, Version and ServerInstance have no bounds check. A field past the
      /// end throws IndexOutOfRangeException from the padding scan, or an argument exception from
      /// GetString.
      /// </summary>
      public static string Orderreference ( byte[] src, int offset ) {
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, ORDER_REFERENCE_LENGTH ) );
      }

      public static string Reason ( byte[] src, int offset ) {
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, REASON_LENGTH ) );
      }

      public static string Version ( byte[] src, int offset ) {
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, VERSION_LENGTH ) );
      }
      /// <summary>
      /// The field is one byte wide, so a space byte reads as an empty string.
      /// </summary>
      public static string ServerInstance ( byte[] src, int offset ) {
        return Encoding.ASCII.GetString ( src, offset, GetLengthWithoutRightPadding ( src, offset, SERVER_INSTANCE_LENGTH ) );
      }
      
      public static byte[] Action ( byte[] dst, int offset, SelmeRen.Streamer.Message.Control.ActionType val ) {
        // The translator's value is converted to a single byte, and Convert.ToByte throws
        // OverflowException if it is above 255.
        dst[ offset ] = Convert.ToByte ( SelmeRen.Streamer.Client.Util.ControlMessageEnumValuesTranslator.FromActionType ( val ) );
        return dst;
      }
      
      public static byte[] Mimetype ( byte[] dst, int offset, string val ) {
        return Asciistring ( dst, offset, val, MIMETYPE_LENGTH);
      }

      public static byte[] Conflation ( byte[] dst, int offset, int? val ) {
        // Null is written as the CONFLATION_NULL sentinel -1, so a real conflation of -1 cannot be
        // told apart from "none".
        return Int32 ( dst, offset, val != null ? val.Value : CONFLATION_NULL);
      }

      public static SelmeRen.Streamer.Message.Control.MarketdataType Marketdatatype ( byte[] src, int offset ) {
        // Enum.ToObject accepts any byte, so undefined values pass through as unnamed enum values
        // rather than failing.
        return ( SelmeRen.Streamer.Message.Control.MarketdataType ) Enum.ToObject ( typeof(SelmeRen.Streamer.Message.Control.MarketdataType), src[ offset ] );
      }

      public static byte[] Marketdatatype ( byte[] dst, int offset, SelmeRen.Streamer.Message.Control.MarketdataType val ) {
        dst[ offset ] = ( byte ) ( val );
        return dst;
      }

      public static SelmeRen.Streamer.Message.Control.StreamEntitlementType Entitlementtype ( byte[] src, int offset ) {
        return SelmeRen.Streamer.Client.Util.ControlMessageEnumValuesTranslator.ToEntitlementType ( src, offset );
      }

      public static SelmeRen.Streamer.Message.Control.StreamEntitlement Entitlement ( byte[] src, int offset ) {
        // The three parts are read from consecutive offsets: the symbol at offset, the market data
        // type at offset+26 and the entitlement type at offset+27. If the symbol doesn't fit,
        // Symbol returns null, but the later single-byte read still indexes the array.
        return new SelmeRen.Streamer.Message.Control.StreamEntitlement {
          Symbol = Symbol ( src, offset ),
          Marketdatatype = Marketdatatype ( src, offset + SYMBOL_LENGTH ),
          Entitlement = Entitlementtype ( src, offset + SYMBOL_LENGTH + MARKETDATATYPE_LENGTH )
        };
      }

      /// <summary>
      /// Extracts the ascii bytes from the given position, until the specified max length
      /// and removes the trailing padded space characters and returns the resulting string
      /// </summary>
      /// <param name="src"></param>
      /// <param name="offset"></param>
      /// <param name="maxLength"> </param>
      /// <returns></returns>
      public static string AsciiString(byte[] src, int offset, int maxLength)
      {
        // Null means the full maxLength field would run past the end of the buffer. An all-space
        // field reads as an empty string instead.
        if (offset + maxLength > src.Length)
          return null;
        return Encoding.ASCII.GetString(src, offset, GetLengthWithoutRightPadding(src, offset, maxLength));
      }

      public static byte[] AsciiString(byte[] dst, int offset, string val, int maxLength)
      {
         // Exposes the private padding writer under the public name, with the same rules on space,
         // null and empty input.
         return Asciistring(dst, offset, val, maxLength);
      }
      
      #region Helpers

      // puts the non-padded (i.e. everything until the right padding) bytes from val to the fixed length destination array
      // then fills the remaining destination array up with whitespace chars
      static byte[] Asciistring(byte[] dst, int offset, string val, int fixedLength)
      {
        // Checks that the whole fixed-width field fits before any byte is written, so a failed
        // call leaves dst untouched.
        if ( dst.Length < offset + fixedLength )
          throw new ArgumentException ( "Not enough space in destination array" );
     
        int pos = offset;
        // A null or empty val skips the copy, so the whole field is filled with spaces.
        if (!string.IsNullOrEmpty(val))
        {
          // Encoding.ASCII turns non-ASCII characters into '?'. The copy uses the full encoded
          // length, so val must be no longer than fixedLength for the write to stay within this
          // field.
          byte[] srcBytes = Encoding.ASCII.GetBytes(val); 
          Array.Copy ( srcBytes, 0, dst, offset, srcBytes.Length );
          pos += srcBytes.Length;
        }
        // Pads from the end of the copied text up to the field's end. For example, "AB" in a
        // 5-byte field gives A, B and three spaces, while "EUR" in the 3-byte currency field gets
        // no padding.
        for ( int i = pos; i < offset + fixedLength; i++ )
          dst[ i ] = ASCII_PADDING;

        return dst;
      }

      // gets the length for the non-padded characters
      // 'ABCD     ' corresponds to 4
      // any other registered ascii char or whitespace corresponds to max length
      static int GetLengthWithoutRightPadding(byte[] src, int offset, int length)
      {
        // Scans backward from the field's last byte while it is a space. An all-space field gives
        // 0, and any other trailing byte, including zero, stops the scan and is kept.
        int st = length;
        // look for ASCII_PADDING characters at the back
        while ( ( st > 0 ) && ( src[ offset + st - 1 ] == ASCII_PADDING ) )
          st--;
        return st;
      }

      #endregion

    #endregion

    } // Qitch

} // namespace
