/*
 * An accessor that reads through a getter and writes through a setter owned by the caller. With
 * no setter the value cannot be written and a write throws NotSupportedException.
 */
using System;

namespace BaseUtil.Net.Value
{
    public class DelegatedValueAccessor<T> : IValueAccessor<T>
    {
        #region Fields

        private readonly Func<T> _getter;
        private readonly Action<T> _setter;

        #endregion

        #region Properties

        public T Value
        {
            get { return _getter(); }
            set
            {
                if (_setter == null) throw new NotSupportedException("This value has no setter and cannot be written.");
                _setter(value);
            }
        }

        #endregion

        #region Construction

        public DelegatedValueAccessor(Func<T> getter, Action<T> setter)
        {
            _getter = getter ?? throw new ArgumentNullException(nameof(getter));
            _setter = setter;
        }

        #endregion
    }
}
