/*
 * Converts a value to a requested type, returning it unchanged when it already fits and otherwise
 * parsing its string form for enums and a few primitive types.
 */
using System;

namespace WelviVio
{
    public static class ConverterHelper
    {
        public static object ConvertTo<T>(object paramater)
        {
            return ConvertTo(typeof(T), paramater);
        }

        public static object ConvertTo(Type desiredType, object paramater)
        {
            if (paramater == null)
            {
                return null;
            }
            // A null desiredType means no conversion is asked for, so the value passes through
            // unchanged.
            if (desiredType == null || desiredType.IsAssignable(paramater))
            {
                return paramater;
            }
            if (desiredType.IsEnum)
            {
                // Enum.Parse accepts member names or numeric text, so the integer 2 becomes the
                // enum value 2.
                return Enum.Parse(desiredType, paramater.ToString());
            }
            if (desiredType == typeof(string))
            {
                return paramater.ToString();
            }
            if (desiredType == typeof(bool))
            {
                // These Parse calls throw FormatException on text that does not parse, so "abc"
                // requested as int throws rather than returning null.
                return bool.Parse(paramater.ToString());
            }
            if (desiredType == typeof(int))
            {
                return int.Parse(paramater.ToString());
            }
            if (desiredType == typeof(float))
            {
                return float.Parse(paramater.ToString());
            }
            if (desiredType == typeof(long))
            {
                return long.Parse(paramater.ToString());
            }
            if (desiredType == typeof(double))
            {
                return double.Parse(paramater.ToString());
            }
            if (desiredType == typeof(short))
            {
                return short.Parse(paramater.ToString());
            }
            if (desiredType == typeof(Object) && paramater is string)
            {
            }
            // Any type not handled above gives null.
            return null;
        }
    }
}
