/*
 * Turns one-character codes from market data messages into nullable enum values, and a null input
 * always gives null. The methods treat unknown characters differently: ToTick and ToOrderSide
 * throw ArgumentException, while ToRangeIndicator and ToChangeType return an UNKNOWN member.
 */
using SelmeRen.Streamer.Message.Marketdata;
using System;

namespace SelmeRen.Streamer.Client.Util
{
    /// <summary>
    /// Translates Streamer protocol enumeration values to and from the java counterpart.
    /// </summary>
    internal class MarketdataEnumValuesTranslator
    {
        public MarketdataEnumValuesTranslator()
        {
            
        }

        /// <summary>
        /// 'U' and '+' both give UP, 'D' and '-' give DOWN, and 'N', NUL or a space give NONE; any
        /// other character, such as 'X', throws.
        /// </summary>
        public static Tick? ToTick(char? c)
        {
            if(!c.HasValue)
            {
                return null;
            }

            switch (c.Value)
            {
                case 'U':
                    return Tick.UP;
                case '+':
                    return Tick.UP;
                case 'D':
                    return Tick.DOWN;
                case '-':
                    return Tick.DOWN;
                case 'N':
                    return Tick.NONE;
                case '\0':
                case ' ':
                    return Tick.NONE;
            }
            throw new ArgumentException(string.Format("Invalid tick char value '{0}'", c));
        }

        /// <summary>
        /// Any character other than B, S or R, including a space, gives UNKNOWN, so the result is
        /// null only for null input.
        /// </summary>
        public static RangeIndicator? ToRangeIndicator(char? c)
        {
            if (!c.HasValue)
            {
                return null;
            }

            switch (c.Value)
            {
                case 'B':
                    return RangeIndicator.BUYSIDE;
                case 'S':
                    return RangeIndicator.SELLSIDE;
                case 'R':
                    return RangeIndicator.INRANGE;
            }
            return RangeIndicator.UNKNOWN;
            
        }

        /// <summary>
        /// NUL or a space means no side and also returns null, so a null result does not only mean
        /// null input.
        /// </summary>
        public static OrderSide? ToOrderSide(char? c)
        {
            if (!c.HasValue)
            {
                return null;
            }

            switch (c.Value)
            {
                case 'B':
                    return OrderSide.BUYSIDE;
                case 'S':
                    return OrderSide.SELLSIDE;
                case '\0':
                case ' ':
                    return null;
            }
            throw new ArgumentException(string.Format("Invalid order side char value '{0}'", c));
        }

        /// <summary>
        /// Only A, M, C and E are known codes; for example 'X' returns UNKNOWN instead of throwing.
        /// </summary>
        public static ChangeType? ToChangeType(char? c)
        {
            if (!c.HasValue)
            {
                return null;
            }

            switch (c.Value)
            {
                case 'A':
                    return ChangeType.ADD;
                case 'M':
                    return ChangeType.MODIFY;
                case 'C':
                    return ChangeType.CANCEL;
                case 'E':
                    return ChangeType.EXECUTE;
            }
            return ChangeType.UNKNOWN;
        }
    }
}
