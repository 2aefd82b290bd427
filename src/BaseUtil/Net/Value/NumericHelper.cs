/*
 * Tells numeric values and types apart from others, and carries numeric values of any type
 * through decimal, so generic code constrained only to IComparable can do arithmetic.
 */
using System;
using System.Globalization;

namespace BaseUtil.Net.Value
{
    public static class NumericHelper
    {
        #region Functions

        public static bool IsNumeric(object value)
        {
            // A null value has no type and counts as not numeric.
            return value != null && IsNumeric(value.GetType());
        }

        public static bool IsNumeric(Type type)
        {
            // Unwraps Nullable so that, for example, int? is judged as int.
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Type.GetTypeCode of an enum returns the code of its underlying integer type, so
            // without this check an enum would match the integer cases below.
            if (type.IsEnum) return false;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }

        internal static decimal ToDecimal(object value)
        {
            // Uses the invariant culture, so string input is read the same on every machine. A
            // value that does not fit in decimal or has no conversion makes Convert throw.
            return System.Convert.ToDecimal(value, CultureInfo.InvariantCulture);
        }

        internal static T FromDecimal<T>(decimal value)
        {
            // Convert.ChangeType cannot target Nullable<T> itself, so the conversion goes to the
            // underlying type. The boxed result still unboxes to T.
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            return (T)System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
