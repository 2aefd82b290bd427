/*
 * Compares two values of any type with the default equality of that type; null equals only null.
 */
using System.Collections.Generic;

namespace BaseUtil.Net.Math
{
    public class DefaultGenericValueComparer<T> : IEqualityComparer<T>
    {
        #region Functions

        public static bool AreEquals(T first, T second)
        {
            return EqualityComparer<T>.Default.Equals(first, second);
        }

        public bool Equals(T x, T y)
        {
            return AreEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return obj == null ? 0 : EqualityComparer<T>.Default.GetHashCode(obj);
        }

        #endregion
    }
}
