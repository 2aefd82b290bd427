/*
 * Arithmetic checks on numeric values held in a generic type, computed in decimal.
 */
using System;
using BaseUtil.Net.Value;

namespace BaseUtil.Net.Math
{
    public static class NumericExtensions
    {
        #region Functions

        /// <summary>
        /// True when value is a whole multiple of divisor; a zero divisor divides nothing.
        /// </summary>
        public static bool IsDivisibleBy<T>(this T value, T divisor) where T : IComparable
        {
            var decimalDivisor = NumericHelper.ToDecimal(divisor);
            if (decimalDivisor == 0m) return false;
            return NumericHelper.ToDecimal(value) % decimalDivisor == 0m;
        }

        #endregion
    }
}
