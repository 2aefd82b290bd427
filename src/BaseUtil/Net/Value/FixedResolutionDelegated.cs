/*
 * A resolution whose step is read and written through the caller's getter and setter, or an
 * accessor. Given a getter only, the step cannot be set.
 */
using System;

namespace BaseUtil.Net.Value
{
    public class FixedResolutionDelegated<T> : Resolution<T> where T : IComparable
    {
        #region Construction

        public FixedResolutionDelegated(Func<T> resolutionGetter)
            : this(resolutionGetter, null)
        {
        }

        public FixedResolutionDelegated(Func<T> resolutionGetter, Action<T> resolutionSetter)
            : this(new DelegatedValueAccessor<T>(resolutionGetter, resolutionSetter))
        {
        }

        public FixedResolutionDelegated(IValueAccessor<T> resolutionAccessor)
            : base(resolutionAccessor)
        {
        }

        #endregion
    }
}
