/*
 * The step strategy of a bounded value: keeps a step behind an accessor and snaps values to the
 * nearest multiple of it, halves away from zero. Its Changed event goes through its own
 * notification lock, so a change made inside GetLockedScope is reported when the scope ends.
 * Arithmetic is done in decimal, so any numeric T works.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value
{
    public abstract class Resolution<T> where T : IComparable
    {
        #region Fields

        private readonly IValueAccessor<T> _value;
        private readonly NotificationLock _notificationLock = new NotificationLock(null);
        private readonly LockableEventHandler _changedHandler;

        #endregion

        #region Events

        public event EventHandler Changed
        {
            add { _changedHandler.LockableEvent += value; }
            remove { _changedHandler.LockableEvent -= value; }
        }

        #endregion

        #region Properties

        public virtual T Value
        {
            get { return _value.Value; }
            set
            {
                if (IsResolutionEquals(value)) return;
                _value.Value = value;
                _changedHandler.RaiseEvent();
            }
        }

        /// <summary>
        /// True when values are snapped to a step greater than zero.
        /// </summary>
        public virtual bool IsValueValid => NumericHelper.ToDecimal(Value) > 0m;

        #endregion

        #region Construction

        protected Resolution(IValueAccessor<T> value)
        {
            _value = value ?? throw new ArgumentNullException(nameof(value));
            _changedHandler = new LockableEventHandler(this, _notificationLock);
        }

        #endregion

        #region Functions

        public IDisposable GetLockedScope()
        {
            return _notificationLock.GetLockedScope();
        }

        public bool IsResolutionEquals(T resolution)
        {
            return Comparer<T>.Default.Compare(Value, resolution) == 0;
        }

        /// <summary>
        /// Throws ArgumentException when the minimum (first limit) is above the maximum (second
        /// limit) or the step is negative.
        /// </summary>
        public void ValidateValues(List<T> limits, T resolution)
        {
            if (Comparer<T>.Default.Compare(limits[0], limits[1]) > 0)
                throw new ArgumentException($"The minimum {limits[0]} cannot be greater than the maximum {limits[1]}.");
            if (NumericHelper.ToDecimal(resolution) < 0m)
                throw new ArgumentException($"The resolution {resolution} cannot be negative.");
        }

        public T GetAdjustedValue(T value, out bool adjusted)
        {
            return GetAdjustedValue(value, Value, out adjusted);
        }

        /// <summary>
        /// With a step of 0.5, 3.3 gives 3.5 and 3.2 gives 3; a zero step keeps the value.
        /// </summary>
        public virtual T GetAdjustedValue(T value, T resolution, out bool adjusted)
        {
            var step = NumericHelper.ToDecimal(resolution);
            if (step == 0m)
            {
                adjusted = false;
                return value;
            }
            var snapped = decimal.Round(NumericHelper.ToDecimal(value) / step, MidpointRounding.AwayFromZero) * step;
            var result = NumericHelper.FromDecimal<T>(snapped);
            adjusted = Comparer<T>.Default.Compare(value, result) != 0;
            return result;
        }

        #endregion
    }
}
