/*
 * Holds a comparable value of type T together with a boundary strategy and a resolution strategy,
 * and sends writes of the value, the limits or the step through Adjust, which applies the boundary
 * check first and the resolution snap second. Each constructor ends in Initialize, which validates
 * the strategies, creates three lockable event handlers bound to the shared NotificationLock,
 * stores the first adjusted value and only then subscribes to the strategies' change events. The
 * Minimum, Maximum and Resolution setters take the strategies' locked scopes, change the limits,
 * re-adjust the current value and store it only when an adjustment happened. Strategy change
 * events come back through the On...Changed handlers, which raise PropertyChanged first and the
 * matching lockable event second. Dispose undoes the handlers and the strategy subscriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value
{
    public class BoundedValue<T> : ObservableValue<T>, IBoundedValue<T> where T : IComparable
    {
        #region Static

        /// <summary>
        /// Cached event args, one per bounds property, reused for every PropertyChanged raise of
        /// that property instead of building new args each time.
        /// </summary>
        private static readonly PropertyChangedEventArgs MinimumPropertyChangedEventArgs = new PropertyChangedEventArgs("Minimum");
        private static readonly PropertyChangedEventArgs MaximumPropertyChangedEventArgs = new PropertyChangedEventArgs("Maximum");
        private static readonly PropertyChangedEventArgs ResolutionPropertyChangedEventArgs = new PropertyChangedEventArgs("Resolution");

        #endregion

        #region Private fields

        /// <summary>
        /// Created in Initialize with this instance and NotificationLock, so they are null until
        /// Initialize runs; each constructor reaches Initialize, directly or by chaining. Each one
        /// backs one public event and is raised from the matching strategy change handler.
        /// </summary>
        private LockableEventHandler _minimumLockableChangeHandler;
        private LockableEventHandler _maximumLockableChangeHandler;
        private LockableEventHandler _resolutionLockableChangeHandler;

        #endregion

        #region Event

        /// <summary>
        /// Subscriptions go to the lockable handler rather than a plain delegate field, so raising
        /// goes through LockableEventHandler.RaiseEvent and its NotificationLock.
        /// </summary>
        public event EventHandler MinimumChanged
        {
            add { _minimumLockableChangeHandler.LockableEvent += value; }
            remove { _minimumLockableChangeHandler.LockableEvent -= value; }
        }

        public event EventHandler MaximumChanged
        {
            add { _maximumLockableChangeHandler.LockableEvent += value; }
            remove { _maximumLockableChangeHandler.LockableEvent -= value; }
        }

        public event EventHandler ResolutionChanged
        {
            add { _resolutionLockableChangeHandler.LockableEvent += value; }
            remove { _resolutionLockableChangeHandler.LockableEvent -= value; }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The getter returns the base value unchanged; the setter adds the read-only check in
        /// front of the shared InternalSetValue path.
        /// </summary>
        public override T Value
        {
            get { return base.Value; }
            set
            {
                // Only this public setter checks read-only. SetValue, the bounds setters,
                // SetValues and ForceAdjust all reach InternalSetValue or InternalAdjustValue
                // without this check.
                EnsureNotReadOnly();
                InternalSetValue(value);
            }
        }

        /// <summary>
        /// Reads straight from the boundary strategy, so a delegated boundary returns whatever its
        /// getter supplies at that moment.
        /// </summary>
        public T Minimum
        {
            get { return BoundaryStrategy.Minimum; }
            set
            {
                // Discard for the adjusted flag; snapping the new limit to the step does not by
                // itself cause a value notification.
                // The limit is snapped to the current resolution before it reaches the boundary,
                // so Minimum always holds a value the resolution strategy has already adjusted.
                var snappedMinimum = ResolutionStrategy.GetAdjustedValue(value, out _);
                // Holds the boundary's locked scope while the limit changes and the current value
                // is re-adjusted against it, so both happen inside one scope.
                using (BoundaryStrategy.GetLockedScope())
                {
                    BoundaryStrategy.Minimum = snappedMinimum;
                    // Re-checks the current value against the new limits; when Adjust reports no
                    // change, the value is left alone and no value notification is raised.
                    var adjustedValue = Adjust(Value, out var adjusted);
                    if (!adjusted)
                        return;

                    // Goes through InternalSetValue, which runs Adjust again on adjustedValue and
                    // then stores it, raising NotifyValueAdjusted only if that second pass changes
                    // it.
                    InternalSetValue(adjustedValue);
                }
            }
        }

        /// <summary>
        /// Same sequence as Minimum, for the upper limit; unlike Minimum this property is virtual.
        /// </summary>
        public virtual T Maximum
        {
            get { return BoundaryStrategy.Maximum; }
            set
            {
                var snappedMaximum = ResolutionStrategy.GetAdjustedValue(value, out _);
                using (BoundaryStrategy.GetLockedScope())
                {
                    BoundaryStrategy.Maximum = snappedMaximum;
                    var adjustedValue = Adjust(Value, out var adjusted);
                    if (!adjusted)
                        return;

                    InternalSetValue(adjustedValue);
                }
            }
        }

        /// <summary>
        /// Changing the step also re-snaps both limits and the current value, all under both locked
        /// scopes.
        /// </summary>
        public T Resolution
        {
            get { return ResolutionStrategy.Value; }
            set
            {
                // Leaves early when the strategy reports the new step as equal, so setting the
                // same resolution twice changes no limits and stores no value.
                if (ResolutionStrategy.IsResolutionEquals(value))
                    return;

                // Locks resolution first and boundary second; the SetValues overloads take the
                // scopes in the same order.
                using (ResolutionStrategy.GetLockedScope())
                using (BoundaryStrategy.GetLockedScope())
                {
                    // The new step is stored first, because the two GetAdjustedValue calls below
                    // read it when snapping the limits.
                    ResolutionStrategy.Value = value;

                    // Both limits are read through the Minimum and Maximum getters and snapped to
                    // the new step before either one is written back.
                    var snappedMinimum = ResolutionStrategy.GetAdjustedValue(Minimum, out _);
                    var snappedMaximum = ResolutionStrategy.GetAdjustedValue(Maximum, out _);

                    // Writes both limits in one call, so the boundary never holds one old and one
                    // new limit between two separate property writes.
                    BoundaryStrategy.SetBoundaries(snappedMinimum, snappedMaximum);
                    // The current value is re-adjusted only after the limits are final, so it is
                    // checked against the re-snapped limits, not the old ones.
                    var adjustedValue = Adjust(Value, out var adjusted);
                    if (!adjusted)
                        return;

                    InternalSetValue(adjustedValue);
                }
            }
        }

        /// <summary>
        /// Reports the resolution strategy's own validity flag; the boundary is not consulted.
        /// </summary>
        public bool HasValidResolution => ResolutionStrategy.IsValueValid;

        #endregion

        #region Internal/Protected properties

        /// <summary>
        /// Set once in Initialize; the setter is private, so no code outside this class replaces
        /// the strategy after construction.
        /// </summary>
        internal Boundary<T> BoundaryStrategy { get; private set; }

        /// <summary>
        /// Set once in Initialize next to BoundaryStrategy; Adjust, every bounds setter and every
        /// SetValues overload read it.
        /// </summary>
        internal Resolution<T> ResolutionStrategy { get; private set; }

        #endregion

        #region IBoundedValue overrides

        /// <summary>
        /// The obsolete overloads differ only in how they build the strategies: fixed values go
        /// through the CreateAutomatic factories, getter and setter pairs or accessors go into
        /// FullBoundaryDelegated and FixedResolutionDelegated, and overloads with no resolution
        /// argument use UnlimitedResolution.
        /// </summary>
        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessir, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, [CallerMemberName] string callerName = null)
            : this(minimum, maximum, minimum, callerName)
        { }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessir, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, [CallerMemberName] string callerName = null)
            : this(minimum, maximum, value, UnitType.None, callerName)
        {
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessir, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, T resolutionValue, [CallerMemberName] string callerName = null)
            : base(value, false, UnitType.None, null, callerName)
        {
            // Limits and step come from plain values here, so the strategies are created by the
            // automatic factories rather than wrapping delegates.
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            var resolution = ResolutionFactory<T>.CreateAutomatic(resolutionValue);

            Initialize(boundary, resolution, value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessir, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter, [CallerMemberName] string callerName = null)
            : base(value, valueSetter, UnitType.None, null, callerName)
        {
            // The value getter is called once here to obtain the initial value that Initialize
            // adjusts and stores.
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new UnlimitedResolution<T>(), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter,
           Func<T> resolutionGetter,
           Func<bool> readonlyGetter,
           UnitType unitType, [CallerMemberName] string callerName = null)
           : base(value, valueSetter, readonlyGetter, unitType, null, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new FixedResolutionDelegated<T>(resolutionGetter), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter, UnitType unitType, INotificationLock notificationLock, [CallerMemberName] string callerName = null)
            : base(value, valueSetter, unitType, notificationLock, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new UnlimitedResolution<T>(), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter,
           Func<T> resolutionGetter,
           UnitType unitType,
           INotificationLock notificationLock, [CallerMemberName] string callerName = null)
           : base(value, valueSetter, unitType, notificationLock, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new FixedResolutionDelegated<T>(resolutionGetter), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter,
          Func<T> resolutionGetter,
          Func<bool> readonlyGetter,
          UnitType unitType,
          INotificationLock notificationLock,
          [CallerMemberName] string callerName = null)
          : base(value, valueSetter,  readonlyGetter, unitType, notificationLock, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new FixedResolutionDelegated<T>(resolutionGetter), value());
        }

        //full delegated version
        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimumGetter, Action<T> minimumSetter, Func<T> maximumGetter, Action<T> maximumSetter,
            Func<T> value, Action<T> valueSetter,
            Func<T> resolutionGetter, Action<T> resolutionSetter,
            Func<bool> readonlyGetter, Action<bool> readonlySetter,
            UnitType unitType, [CallerMemberName] string callerName = null)
            : base(value, valueSetter, readonlyGetter, readonlySetter,  unitType, null, callerName)
        {
            // Only overload where minimum, maximum, resolution and read-only each get both a
            // getter and a setter delegate.
            Initialize(new FullBoundaryDelegated<T>(minimumGetter, minimumSetter, maximumGetter, maximumSetter), new FixedResolutionDelegated<T>(resolutionGetter, resolutionSetter), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimumGetter, Action<T> minimumSetter, Func<T> maximumGetter, Action<T> maximumSetter,
            Func<T> value, Action<T> valueSetter,
            Func<T> resolutionGetter, Action<T> resolutionSetter,
            Func<bool> readonlyGetter, Action<bool> readonlySetter,
            UnitType unitType, 
            INotificationLock notificationLock, [CallerMemberName] string callerName = null)
            : base(value, valueSetter,readonlyGetter, readonlySetter,  unitType, notificationLock, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimumGetter, minimumSetter, maximumGetter, maximumSetter), new FixedResolutionDelegated<T>(resolutionGetter, resolutionSetter), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter, UnitType unitType, [CallerMemberName] string callerName = null)
            : base(value, valueSetter, unitType, null, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new UnlimitedResolution<T>(), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Func<T> minimum, Func<T> maximum, Func<T> value, Action<T> valueSetter, Func<T> resolutionGetter, [CallerMemberName] string callerName = null)
            : base(value, valueSetter, UnitType.None, null, callerName)
        {
            Initialize(new FullBoundaryDelegated<T>(minimum, maximum), new FixedResolutionDelegated<T>(resolutionGetter), value());
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, bool isReadOnly, [CallerMemberName] string callerName = null)
            : base(value, isReadOnly, UnitType.None, null, callerName)
        {
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            Initialize(boundary, new UnlimitedResolution<T>(), value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, T resolutionValue, bool isReadOnly, [CallerMemberName] string callerName = null)
            : base(value, isReadOnly, UnitType.None, null, callerName)
        {
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            var resolution = ResolutionFactory<T>.CreateAutomatic(resolutionValue);

            Initialize(boundary, resolution, value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, T resolutionValue, bool isReadOnly, UnitType unitType, [CallerMemberName] string callerName = null)
            : base(value, isReadOnly, unitType, null, callerName)
        {
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            var resolution = ResolutionFactory<T>.CreateAutomatic(resolutionValue);

            Initialize(boundary, resolution, value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, T resolutionValue, bool isReadOnly, UnitType unitType, INotificationLock notificationLock, [CallerMemberName] string callerName = null)
            : base(value, isReadOnly, unitType, notificationLock, callerName)
        {
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            var resolution = ResolutionFactory<T>.CreateAutomatic(resolutionValue);

            Initialize(boundary, resolution, value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, UnitType unitType, [CallerMemberName] string callerName = null)
       : base(value, false, unitType, null, callerName)
        {
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            Initialize(boundary, new UnlimitedResolution<T>(), value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(T minimum, T maximum, T value, UnitType unitType, INotificationLock notificationLock, [CallerMemberName] string callerName = null)
            : base(value, false, unitType, notificationLock, callerName)
        {
            var boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            Initialize(boundary, new UnlimitedResolution<T>(), value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(IValueAccessor<T> minimumAccessor, IValueAccessor<T> maximumAccessor, IValueAccessor<T> valueAccessor, IValueAccessor<T> resolutionAccessor, IValueAccessor<bool> readOnlyAccessor, UnitType unitType, [CallerMemberName]string callerName = null)
            : base(valueAccessor, readOnlyAccessor, unitType, null, callerName)
        {
            // Reads the initial value from the value accessor's Value once, for Initialize to
            // adjust.
            Initialize(new FullBoundaryDelegated<T>(minimumAccessor, maximumAccessor), new FixedResolutionDelegated<T>(resolutionAccessor), valueAccessor.Value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Boundary<T> boundaries, [CallerMemberName]string callerName = null)
            : base(default(T), false, UnitType.None, null, callerName)
        {
            // Starts from default(T), which Initialize then adjusts against the given boundaries,
            // with an unlimited resolution.
            Initialize(boundaries, new UnlimitedResolution<T>(), default(T));
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Boundary<T> boundaries, T value, UnitType unitType, [CallerMemberName]string callerName = null)
            : this(boundaries, new UnlimitedResolution<T>(), value, unitType, callerName)
        {
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Boundary<T> boundaries, Resolution<T> resolution, T value, UnitType unitType, [CallerMemberName]string callerName = null)
            : base(value, false, unitType, new NotificationLock(null), callerName)
        {
            Initialize(boundaries, resolution, value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Boundary<T> boundaries, Resolution<T> resolution, Func<T> valueGetter, Action<T> valueSetter,
            Func<bool> readonlyGetter, [CallerMemberName]string callerName = null)
            : base(valueGetter, valueSetter, readonlyGetter, UnitType.None, null, callerName)
        {
            Initialize(boundaries, resolution, valueGetter());
        }


        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Boundary<T> boundaries, Resolution<T> resolution, T value, [CallerMemberName]string callerName = null)
               : base(value, false, UnitType.None, null, callerName)
        {
            Initialize(boundaries, resolution, value);
        }

        [Obsolete("Should use ctor with full arguments (boundaries, resolution, valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock) or a BoundedValueBuilder.")]
        public BoundedValue(Boundary<T> boundaries, Resolution<T> resolution, T value, bool isReadOnly, UnitType unitType, INotificationLock notificationLock, [CallerMemberName]string callerName = null)
            : base(value, isReadOnly, unitType, notificationLock, callerName)
        {
            Initialize(boundaries, resolution, value);
        }

        /// <summary>
        /// The constructor not marked obsolete; strategies and accessors come from the caller, and
        /// the notification lock is optional.
        /// </summary>
        public BoundedValue(Boundary<T> boundaries, Resolution<T> resolution, IValueAccessor<T> valueAccessor,  IValueAccessor<bool> isReadOnlyAccessor, UnitType unitType, DebugInformation debugInformation, INotificationLock notificationLock = null)
               : base(valueAccessor, isReadOnlyAccessor, unitType, debugInformation, notificationLock)
        {
            // The accessor's current Value becomes the starting point that Initialize adjusts.
            Initialize(boundaries, resolution, valueAccessor.Value);
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            // Formats only the current value; limits and resolution do not appear in the text.
            return $"{Value}";
        }

        public bool IsValueOutOfBound(T value)
        {
            // Asks only the boundary strategy; a value that is within bounds but off the
            // resolution step still reports false.
            return !BoundaryStrategy.IsValueValid(value);
        }

        /// <summary>
        /// Sets both limits and the value under both locked scopes, in the same lock order as the
        /// Resolution setter.
        /// </summary>
        public void SetValues(T minimum, T maximum, T value)
        {
            using (ResolutionStrategy.GetLockedScope())
            using (BoundaryStrategy.GetLockedScope())
            {
                // Limits are snapped to the current step before they are stored, as in the
                // single-limit setters.
                var snappedMinimum = ResolutionStrategy.GetAdjustedValue(minimum, out _);
                var snappedMaximum = ResolutionStrategy.GetAdjustedValue(maximum, out _);

                BoundaryStrategy.SetBoundaries(snappedMinimum, snappedMaximum);

                // This pre-adjustment runs resolution first and boundary second, the reverse of
                // Adjust; SetValue then runs Adjust on the result once more inside
                // InternalSetValue.
                var snappedValue = ResolutionStrategy.GetAdjustedValue(value, out _);
                var boundedValue = BoundaryStrategy.GetAdjustedValue(snappedValue, out _, out _);
                
                // Calls the overridden SetValue, so the value passes IsValueChangeNeeded and
                // Adjust before it is stored.
                SetValue(boundedValue);
            }
        }

        public void SetValues(T value)
        {
            // Each property setter re-adjusts the current value on its own, so with both limits
            // set to the same value the current value is adjusted up to twice and any limit change
            // events arrive separately.
            Minimum = value;
            Maximum = value;
        }

        public void SetValues(T minimum, T maximum, T resolution, T value)
        {
            using (ResolutionStrategy.GetLockedScope())
            using (BoundaryStrategy.GetLockedScope())
            {
                // Assigned directly, without the equality check used by the Resolution setter.
                ResolutionStrategy.Value = resolution;
                
                var snappedMinimum = ResolutionStrategy.GetAdjustedValue(minimum, out _);
                var snappedMaximum = ResolutionStrategy.GetAdjustedValue(maximum, out _);

                BoundaryStrategy.SetBoundaries(snappedMinimum, snappedMaximum);
                
                var snappedValue = ResolutionStrategy.GetAdjustedValue(value, out _);
                var boundedValue = BoundaryStrategy.GetAdjustedValue(snappedValue, out _, out _);

                SetValue(boundedValue);
            }
        }

        /// <summary>
        /// Re-runs the adjustment on the current value with the current limits and step, skipping
        /// the IsValueChangeNeeded test that InternalSetValue applies, and passes the value as both
        /// the requested and the current value.
        /// </summary>
        public void ForceAdjust()
        {
            var value = Value;
            InternalAdjustValue(value, value, BoundaryStrategy.GetLimitsValueCopy(), ResolutionStrategy.Value);
        }

        /// <summary>
        /// Public writes by this name skip EnsureNotReadOnly and go straight to the
        /// adjust-and-store path.
        /// </summary>
        public override void SetValue(T value)
        {
            InternalSetValue(value);
        }

        /// <summary>
        /// Only the managed teardown happens inside the disposing branch; base.Dispose runs in both
        /// cases.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _minimumLockableChangeHandler.Dispose();
                _maximumLockableChangeHandler.Dispose();
                _resolutionLockableChangeHandler.Dispose();

                // Unsubscribing removes the strategies' references to this instance's handlers, so
                // later strategy changes no longer raise this object's events.
                BoundaryStrategy.MinimumChanged -= OnMinimumBoundaryChanged;
                BoundaryStrategy.MaximumChanged -= OnMaximumBoundaryChanged;
                ResolutionStrategy.Changed -= OnResolutionChanged;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Validates first and assigns after, so a failing check leaves BoundaryStrategy and
        /// ResolutionStrategy unset and the constructor throws.
        /// </summary>
        private void Initialize(Boundary<T> boundaries, Resolution<T> resolution, T value)
        {
            if (boundaries == null) throw new ArgumentNullException(nameof(boundaries));
            if (resolution == null) throw new ArgumentNullException(nameof(resolution));

            // These limits feed both the validation below and the first adjustment, so both see
            // the same limits.
            var boundaryValues = boundaries.GetLimitsValueCopy();

            // The limits are passed to ValidateValues as a new List<T> built from the limits
            // object, which is enumerated to fill it.
            var resolutionValue = resolution.Value;

            resolution.ValidateValues(new List<T>(boundaryValues), resolutionValue);

            // The handlers are bound to NotificationLock, which the base constructor has already
            // set up by the time this runs.
            _minimumLockableChangeHandler = new LockableEventHandler(this, NotificationLock);
            _maximumLockableChangeHandler = new LockableEventHandler(this, NotificationLock);
            _resolutionLockableChangeHandler = new LockableEventHandler(this, NotificationLock);

            // If construction did not throw exception
            BoundaryStrategy = boundaries;
            ResolutionStrategy = resolution;

            // Passes the raw value as both the requested and the current value, so the first store
            // compares the value against itself.
            InternalAdjustValue(value, value, boundaryValues, resolutionValue);

            // Subscribing comes last, after the strategies and handlers are in place and the first
            // value is stored.
            BoundaryStrategy.MinimumChanged += OnMinimumBoundaryChanged;
            BoundaryStrategy.MaximumChanged += OnMaximumBoundaryChanged;
            ResolutionStrategy.Changed += OnResolutionChanged;
        }

        private void InternalSetValue(T value)
        {
            // Read before anything changes, so it can be both the change test input and the old
            // value handed to SetValue.
            var oldValue = Value;

            // Values that IsValueChangeNeeded rejects stop here, before any adjustment runs.
            if (!IsValueChangeNeeded(oldValue, value))
                return;

            // Uses the limits and step as they are at this moment, read once and passed down, so
            // Adjust works on one set of limits.
            InternalAdjustValue(value, oldValue, BoundaryStrategy.GetLimitsValueCopy(), ResolutionStrategy.Value);
        }

        /// <summary>
        /// Stores the adjusted value with the given current value as the old one, and only
        /// afterwards reports an adjustment if Adjust changed anything.
        /// </summary>
        private void InternalAdjustValue(T value, T currentValue, Boundary<T>.BoundaryValues boundary, T resolution)
        {
            var newValue = Adjust(value, boundary, resolution, out var adjusted);
            SetValue(currentValue, newValue);
            if (adjusted)
            {
                // Gets both the requested and the stored value, so listeners can tell what was
                // asked for and what was kept.
                NotifyValueAdjusted(value, newValue);
            }
        }

        #region Boundary and Resolution events

        /// <summary>
        /// PropertyChanged("Resolution") goes out before ResolutionChanged, so property listeners
        /// always hear of the change first.
        /// </summary>
        private void OnResolutionChanged(object sender, EventArgs e)
        {
            NotifyResolutionPropertyChanged();
            _resolutionLockableChangeHandler.RaiseEvent();
        }

        /// <summary>
        /// PropertyChanged("Maximum") is raised before the lockable MaximumChanged event.
        /// </summary>
        private void OnMaximumBoundaryChanged(object sender, EventArgs e)
        {
            NotifyMaximumPropertyChanged();
            _maximumLockableChangeHandler.RaiseEvent();
        }

        /// <summary>
        /// PropertyChanged("Minimum") is raised before the lockable MinimumChanged event.
        /// </summary>
        private void OnMinimumBoundaryChanged(object sender, EventArgs e)
        {
            NotifyMinimumPropertyChanged();
            _minimumLockableChangeHandler.RaiseEvent();
        }

        /// <summary>
        /// Virtual, so a subclass can change or extend what happens when the resolution property
        /// changes.
        /// </summary>
        public virtual void NotifyResolutionPropertyChanged()
        {
            NotifyPropertyChanged(ResolutionPropertyChangedEventArgs);
        }

        /// <summary>
        /// Virtual hook for the Minimum notification; it raises the cached "Minimum" args.
        /// </summary>
        public virtual void NotifyMinimumPropertyChanged()
        {
            NotifyPropertyChanged(MinimumPropertyChangedEventArgs);
        }

        /// <summary>
        /// Virtual hook for the Maximum notification; it raises the cached "Maximum" args.
        /// </summary>
        public virtual void NotifyMaximumPropertyChanged()
        {
            NotifyPropertyChanged(MaximumPropertyChangedEventArgs);
        }

        #endregion

        #region Bound check

        /// <summary>
        /// Reads the limits and step at call time, for callers that hold none of their own.
        /// </summary>
        private T Adjust(T value, out bool adjusted)
        {
            return Adjust(value, BoundaryStrategy.GetLimitsValueCopy(), ResolutionStrategy.Value, out adjusted);
        }

        /// <summary>
        /// The boundary runs first and its output goes to resolution; the returned value is the
        /// resolution result, which is not checked against the boundary again. For example, if the
        /// boundary reports no change but resolution snaps the value, adjusted is still true.
        /// </summary>
        private T Adjust(T value, Boundary<T>.BoundaryValues boundary, T resolution, out bool adjusted)
        {
            var boundedValue = BoundaryStrategy.GetAdjustedValue(value, boundary, out var belowMinimum, out var aboveMaximum);
            var snappedValue = ResolutionStrategy.GetAdjustedValue(boundedValue, resolution, out var snapped);

            // Any of the three flags makes the whole adjustment count as changed: both boundary
            // flags and the resolution flag.
            adjusted = belowMinimum || aboveMaximum || snapped;
            return snappedValue;
        }
        #endregion

        #endregion

        /// <summary>
        /// Matches names with nameof, so renaming an event keeps the mapping in step; any other
        /// name is passed on to the base.
        /// </summary>
        internal override IEnumerable<Delegate> GetEventInvocationList(string eventName)
        {
            switch (eventName)
            {
                // Returns the lockable handler's list, because subscribers are stored there and
                // not in a compiler-generated field.
                case nameof(MaximumChanged):    return _maximumLockableChangeHandler.GetLockableEventInvocationList();
                case nameof(MinimumChanged): return _minimumLockableChangeHandler.GetLockableEventInvocationList();
                case nameof(ResolutionChanged): return _resolutionLockableChangeHandler.GetLockableEventInvocationList();
                default:                        return base.GetEventInvocationList(eventName);
            }
        }
    }
}
