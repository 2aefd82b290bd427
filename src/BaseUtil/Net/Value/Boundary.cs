/*
 * The limits strategy of a bounded value: keeps a minimum and a maximum behind accessors, clamps
 * values to them and reports limit changes. Its change events go through its own notification
 * lock, so changes made inside GetLockedScope are reported once, when the scope ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value
{
    public abstract class Boundary<T> where T : IComparable
    {
        #region Fields

        private readonly IValueAccessor<T> _minimum;
        private readonly IValueAccessor<T> _maximum;
        /// <summary>
        /// Each boundary has its own lock with no parent, so outside a locked scope limit changes
        /// are raised at once; both change handlers share it, and each handler is its own key.
        /// </summary>
        private readonly NotificationLock _notificationLock = new NotificationLock(null);
        private readonly LockableEventHandler _minimumChangedHandler;
        private readonly LockableEventHandler _maximumChangedHandler;

        #endregion

        #region Events

        public event EventHandler MinimumChanged
        {
            // Subscribers are kept by the lockable handler, which calls them with this boundary as
            // sender.
            add { _minimumChangedHandler.LockableEvent += value; }
            remove { _minimumChangedHandler.LockableEvent -= value; }
        }

        public event EventHandler MaximumChanged
        {
            add { _maximumChangedHandler.LockableEvent += value; }
            remove { _maximumChangedHandler.LockableEvent -= value; }
        }

        #endregion

        #region Properties

        public T Minimum
        {
            get { return _minimum.Value; }
            set
            {
                // Setting a limit that compares equal to the current one neither writes the
                // accessor nor raises MinimumChanged.
                if (Comparer<T>.Default.Compare(_minimum.Value, value) == 0) return;
                _minimum.Value = value;
                // Inside a locked scope the raise is held and made once, however many times the
                // minimum changes.
                _minimumChangedHandler.RaiseEvent();
            }
        }

        public T Maximum
        {
            get { return _maximum.Value; }
            set
            {
                if (Comparer<T>.Default.Compare(_maximum.Value, value) == 0) return;
                _maximum.Value = value;
                _maximumChangedHandler.RaiseEvent();
            }
        }

        #endregion

        #region Construction

        protected Boundary(IValueAccessor<T> minimum, IValueAccessor<T> maximum)
        {
            // Both accessors are required; the limits live in them, and only the setters here
            // raise change events.
            _minimum = minimum ?? throw new ArgumentNullException(nameof(minimum));
            _maximum = maximum ?? throw new ArgumentNullException(nameof(maximum));
            _minimumChangedHandler = new LockableEventHandler(this, _notificationLock);
            _maximumChangedHandler = new LockableEventHandler(this, _notificationLock);
        }

        #endregion

        #region Functions

        public IDisposable GetLockedScope()
        {
            return _notificationLock.GetLockedScope();
        }

        public void SetBoundaries(T minimum, T maximum)
        {
            using (GetLockedScope())
            {
                // Both limits are stored before either event is raised, so MinimumChanged handlers
                // already see the new maximum; the pair is not checked for order.
                Minimum = minimum;
                Maximum = maximum;
            }
        }

        /// <summary>
        /// The limits as they are now, kept apart from later changes.
        /// </summary>
        public BoundaryValues GetLimitsValueCopy()
        {
            return new BoundaryValues(Minimum, Maximum);
        }

        public T GetAdjustedValue(T value, out bool belowMinimum, out bool aboveMaximum)
        {
            // Reading the limits once keeps both comparisons on the same pair even if an accessor
            // returns a new value between reads.
            return GetAdjustedValue(value, GetLimitsValueCopy(), out belowMinimum, out aboveMaximum);
        }

        /// <summary>
        /// Returns the nearest limit for a value outside the limits, and the value itself
        /// otherwise.
        /// </summary>
        public T GetAdjustedValue(T value, BoundaryValues limits, out bool belowMinimum, out bool aboveMaximum)
        {
            belowMinimum = Comparer<T>.Default.Compare(value, limits.Minimum) < 0;
            // The maximum is compared only when the value is not below the minimum, so at most one
            // flag is set; with limits 0 and 10, 12 gives 10 and aboveMaximum, -3 gives 0 and
            // belowMinimum, and 5 gives 5.
            aboveMaximum = !belowMinimum && Comparer<T>.Default.Compare(value, limits.Maximum) > 0;
            if (belowMinimum) return limits.Minimum;
            return aboveMaximum ? limits.Maximum : value;
        }

        public bool IsValueValid(T value)
        {
            GetAdjustedValue(value, out var belowMinimum, out var aboveMaximum);
            // Both limits are inclusive: a value equal to the minimum or the maximum is valid.
            return !belowMinimum && !aboveMaximum;
        }

        #endregion

        #region BoundaryValues

        /// <summary>
        /// A copy of both limits; enumerates the minimum, then the maximum.
        /// </summary>
        public class BoundaryValues : IEnumerable<T>
        {
            public T Minimum { get; }

            public T Maximum { get; }

            public BoundaryValues(T minimum, T maximum)
            {
                Minimum = minimum;
                Maximum = maximum;
            }

            public IEnumerator<T> GetEnumerator()
            {
                // The minimum comes first, so a consumer reading two items gets them in limit
                // order.
                yield return Minimum;
                yield return Maximum;
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        #endregion
    }
}
