/*
 * Makes a resolution from a plain step: no snapping for a zero step, a held step otherwise.
 */
using System;

namespace BaseUtil.Net.Value
{
    public static class ResolutionFactory<T> where T : IComparable
    {
        #region Functions

        public static Resolution<T> CreateAutomatic(T resolution)
        {
            if (NumericHelper.ToDecimal(resolution) == 0m) return new UnlimitedResolution<T>();
            return new FixedResolutionDelegated<T>(new LocalValueAccessor<T>(resolution));
        }

        #endregion
    }
}
