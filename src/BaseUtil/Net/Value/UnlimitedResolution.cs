/*
 * A resolution that snaps nothing: values are kept as given, the step reads as default(T), is
 * not a valid resolution and cannot be set.
 */
using System;

namespace BaseUtil.Net.Value
{
    public class UnlimitedResolution<T> : Resolution<T> where T : IComparable
    {
        #region Properties

        public override T Value
        {
            get { return default(T); }
            set { throw new NotSupportedException("An unlimited resolution has no step to set."); }
        }

        public override bool IsValueValid => false;

        #endregion

        #region Construction

        public UnlimitedResolution()
            : base(new LocalValueAccessor<T>(default(T)))
        {
        }

        #endregion

        #region Functions

        public override T GetAdjustedValue(T value, T resolution, out bool adjusted)
        {
            adjusted = false;
            return value;
        }

        #endregion
    }
}
