/*
 * A boundary whose limits are read and written through the caller's getters and setters, or
 * accessors. Given getters only, the limits cannot be set.
 */
using System;

namespace BaseUtil.Net.Value
{
    public class FullBoundaryDelegated<T> : Boundary<T> where T : IComparable
    {
        #region Construction

        public FullBoundaryDelegated(Func<T> minimumGetter, Func<T> maximumGetter)
            : this(minimumGetter, null, maximumGetter, null)
        {
        }

        public FullBoundaryDelegated(Func<T> minimumGetter, Action<T> minimumSetter, Func<T> maximumGetter, Action<T> maximumSetter)
            : this(new DelegatedValueAccessor<T>(minimumGetter, minimumSetter), new DelegatedValueAccessor<T>(maximumGetter, maximumSetter))
        {
        }

        public FullBoundaryDelegated(IValueAccessor<T> minimumAccessor, IValueAccessor<T> maximumAccessor)
            : base(minimumAccessor, maximumAccessor)
        {
        }

        #endregion
    }
}
