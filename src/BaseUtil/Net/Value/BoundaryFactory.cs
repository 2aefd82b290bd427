/*
 * Makes a boundary from two plain limits, held by the boundary itself.
 */
using System;

namespace BaseUtil.Net.Value
{
    public static class BoundaryFactory<T> where T : IComparable
    {
        #region Functions

        public static Boundary<T> CreateAutomatic(T minimum, T maximum)
        {
            return new FullBoundaryDelegated<T>(new LocalValueAccessor<T>(minimum), new LocalValueAccessor<T>(maximum));
        }

        #endregion
    }
}
