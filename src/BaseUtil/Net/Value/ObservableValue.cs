/*
 * Holds a value and a read-only flag behind accessor objects, together with a measurement unit,
 * and reports changes through PropertyChanged and three per-property events. Every public
 * constructor ends in the one taking accessors and DebugInformation. That constructor gives the
 * same notification lock to one PropertyChangedLockable and three LockableEventHandler instances,
 * which raise the events. Writes through Value, SetValue or the protected overload reach a setter
 * strategy chosen once at construction; for delegated accessors it logs and rethrows exceptions. A
 * write that the comparer sees as a real change runs the debug hooks around the store, then raises
 * PropertyChanged before ValueChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

#pragma warning disable 618

namespace BaseUtil.Net.Value {

    #region ObservableValue

    /// <summary>
    /// A value model which can be synchronisable, readonly and raises change events.
    /// </summary>
    public class ObservableValue<T> :
        IObservableValue<T>
    {

        #region Events

        /// <summary>
        /// A plain event, not routed through the notification lock; it is raised only by
        /// NotifyValueAdjusted and never by the setters.
        /// </summary>
        public event ValueAdjustedEventHandler<T> ValueAdjusted;

        /// <summary>
        /// Subscriptions are forwarded to the value handler, which NotifyValuePropertyChanged
        /// raises after PropertyChanged.
        /// </summary>
        public event EventHandler ValueChanged {
            add {
                _valueLockableChangeHandler.LockableEvent += value;
            }
            remove {
                _valueLockableChangeHandler.LockableEvent -= value;
            }
        }

        /// <summary>
        /// Forwarded to the read-only handler, raised from the IsReadOnly setter only when the flag
        /// actually changes.
        /// </summary>
        public event EventHandler ReadOnlyChanged {
            add {
                _readOnlyLockableChangeHandler.LockableEvent += value;
            }
            remove {
                _readOnlyLockableChangeHandler.LockableEvent -= value;
            }
        }

        /// <summary>
        /// Forwarded to the unit handler, raised from the protected Unit setter.
        /// </summary>
        public event EventHandler UnitChanged {
            add {
                _unitLockableChangeHandler.LockableEvent += value;
            }
            remove {
                _unitLockableChangeHandler.LockableEvent -= value;
            }
        }

        /// <summary>
        /// All three property notifications ("Value", "IsReadOnly", "Unit") go through this single
        /// lockable source.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged {
            add {
                _lockable.PropertyChanged += value;
            }
            remove {
                _lockable.PropertyChanged -= value;
            }
        }

        #endregion Events

        #region Properties Invariable

        /// <summary>
        /// Static fields in a generic class exist once per closed type, so each
        /// ObservableValue&lt;T&gt; for a given T shares these three argument objects instead of
        /// allocating one per notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs ValuePropertyChangedEventArgs;
        private static readonly PropertyChangedEventArgs ReadOnlyPropertyChangedEventArgs;
        private static readonly PropertyChangedEventArgs UnitPropertyChangedEventArgs;

        #endregion Properties Invariable

        #region Fields

        /// <summary>
        /// The value and flag live behind accessors, so reads and writes may go to local storage or
        /// to caller-supplied getter and setter delegates.
        /// </summary>
        private readonly IValueAccessor<T> _value;
        private readonly IValueAccessor<bool> _readOnly;

        /// <summary>
        /// These four notifiers are built in the main constructor with the same notification lock,
        /// and they are the only paths that raise PropertyChanged, ValueChanged, ReadOnlyChanged
        /// and UnitChanged.
        /// </summary>
        private readonly PropertyChangedLockable _lockable;
        private readonly LockableEventHandler _valueLockableChangeHandler;
        private readonly LockableEventHandler _readOnlyLockableChangeHandler;
        private readonly LockableEventHandler _unitLockableChangeHandler;
        private UnitType _unitType;
        /// <summary>
        /// Never null after construction, because the ValueComparer property replaces null with the
        /// default comparer.
        /// </summary>
        private IEqualityComparer<T> _valueComparer;
        /// <summary>
        /// Set once in the constructor to either InternalSetValueCatch or InternalSetValueNoCatch,
        /// depending on the value accessor's runtime type.
        /// </summary>
        private readonly Action<T, T> _internalSetterStrategy;

        #endregion Fields

        #region Properties

        public virtual bool IsReadOnly {
            get { return _readOnly.Value; }
            // Unlike Value, this setter does not call EnsureNotReadOnly, so the flag can always be
            // cleared; the comparison prevents notifications when the flag is unchanged.
            set {
                if (_readOnly.Value == value) return;
                _readOnly.Value = value;
                NotifyReadOnlyPropertyChanged();
            }
        }

        public virtual T Value {
            // Reads through the accessor on every call, so a delegated getter is consulted each
            // time and no value is cached.
            get {
                return _value.Value;
            }
            // Throws InvalidOperationException when read-only, before the accessor is read, then
            // hands the current and new values to the chosen setter strategy.
            set {
                EnsureNotReadOnly();
                T currentValue = _value.Value;
                InternalSetValue(currentValue, value);
            }
        }

        public IEqualityComparer<T> ValueComparer {
            get { return _valueComparer; }
            // Assigning null restores DefaultGenericValueComparer, which keeps the comparer usable
            // by IsValueChangeNeeded.
            set { _valueComparer = value ?? new DefaultGenericValueComparer<T>(); }
        }

        public UnitType Unit {
            get { return _unitType; }
            // Only subclasses can change the unit; equal assignments are ignored and raise
            // nothing.
            protected set {
                if (_unitType == value) return;
                _unitType = value;
                NotifyUnitPropertyChanged();
            }
        }

        /// <summary>
        /// Determines the value change notification of this instance has subscribers or not.
        /// </summary>
        public bool HasSubscribers() {
            // Returns false when the invocation list is null or empty; only ValueChanged
            // subscribers are counted, not PropertyChanged ones.
            return _valueLockableChangeHandler.GetLockableEventInvocationList()?.Any() ?? false;
        }

        #endregion Properties

        #region Properties Internal

        /// <summary>
        /// The notification locker for this instance.
        /// </summary>
        internal INotificationLock NotificationLock { get; }

        #endregion Properties Internal

        #region Construction

        /// <summary>
        /// The names match the property names so bindings that listen to PropertyChanged can match
        /// them.
        /// </summary>
        static ObservableValue() { 
            ValuePropertyChangedEventArgs = new PropertyChangedEventArgs("Value");
            ReadOnlyPropertyChangedEventArgs = new PropertyChangedEventArgs("IsReadOnly");
            UnitPropertyChangedEventArgs = new PropertyChangedEventArgs("Unit");
        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="value">Initial vale.</param>
        /// <param name="readOnly">Is this read-only flag value.</param>
        /// <param name="unitType">The measurement unit for the value.</param>
        /// <param name="notificationLock">Change notification lock.</param>
        /// <param name="callerName">Caller name for debugging.</param>
        [Obsolete("Should use ctor with full arguments (valueAccessor, readOnlyAccessor, unitType, debugInformation, NotificationLock) or an ObservableValueBuilder.")]
        public ObservableValue(
            T value,
            bool readOnly = false,
            UnitType unitType = UnitType.None,
            INotificationLock notificationLock = null,
            [CallerMemberName] string callerName = null) :
            this(
                new LocalValueAccessor<T>(value),
                new LocalValueAccessor<bool>(readOnly),
                unitType,
                notificationLock,
                callerName) {
        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="valueGetter">Custom getter for value.</param>
        /// <param name="valueSetter">Custom seter for value.</param>
        /// <param name="unitType">The measurement unit for the value.</param>
        /// <param name="notificationLock">Change notification lock.</param>
        /// <param name="callerName">Caller name for debugging.</param>
        [Obsolete("Should use ctor with full arguments (valueAccessor, readOnlyAccessor, unitType, debugInformation, NotificationLock) or an ObservableValueBuilder.")]
        public ObservableValue(
            Func<T> valueGetter,
            Action<T> valueSetter,
            UnitType unitType = UnitType.None,
            INotificationLock notificationLock = null,
            [CallerMemberName] string callerName = null) :
                this(
                    new DelegatedValueAccessor<T>(valueGetter, valueSetter),
                    new LocalValueAccessor<bool>(false),
                    unitType,
                    notificationLock,
                    callerName) {
        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="valueGetter">Custom getter for value.</param>
        /// <param name="valueSetter">Custom seter for value.</param>
        /// <param name="readOnlyGetter">Custom getter for read-only flag value.</param>
        /// <param name="unitType">The measurement unit for the value.</param>
        /// <param name="notificationLock">Change notification lock.</param>
        /// <param name="callerName">Caller name for debugging.</param>
        [Obsolete("Should use ctor with full arguments (valueAccessor, readOnlyAccessor, unitType, debugInformation, NotificationLock) or an ObservableValueBuilder.")]
        public ObservableValue(
            Func<T> valueGetter,
            Action<T> valueSetter,
            Func<bool> readOnlyGetter,
            UnitType unitType = UnitType.None,
            INotificationLock notificationLock = null,
            [CallerMemberName] string callerName = null) :
                this(new DelegatedValueAccessor<T>(valueGetter, valueSetter),
                    new DelegatedValueAccessor<bool>(readOnlyGetter, null),
                    unitType,
                    notificationLock,
                    callerName) {
        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="valueGetter">Custom getter for value.</param>
        /// <param name="valueSetter">Custom seter for value.</param>
        /// <param name="readOnlyGetter">Custom getter for read-only flag value.</param>
        /// <param name="readOnlySetter">Custom setter for read-only flag value.</param>
        /// <param name="unitType">The measurement unit for the value.</param>
        /// <param name="notificationLock">Change notification lock.</param>
        /// <param name="callerName">Caller name for debugging.</param>
        [Obsolete("Should use ctor with full arguments (valueAccessor, readOnlyAccessor, unitType, debugInformation, NotificationLock) or an ObservableValueBuilder.")]
        public ObservableValue(
            Func<T> valueGetter,
            Action<T> valueSetter,
            Func<bool> readOnlyGetter,
            Action<bool> readOnlySetter,
            UnitType unitType = UnitType.None,
            INotificationLock notificationLock = null,
            [CallerMemberName] string callerName = null) :
                this(new DelegatedValueAccessor<T>(valueGetter, valueSetter),
                    new DelegatedValueAccessor<bool>(readOnlyGetter, readOnlySetter),
                    unitType,
                    notificationLock,
                    callerName) {
        }

        /// <summary>
        /// ctor.
        /// </summary>
        /// <param name="valueAccessor">Custom getter/setter accessor value for instance.</param>
        /// <param name="readOnlyAccessor">Custom getter/setter accessor for read-only flag value for instance.</param>
        /// <param name="unitType">The measurement unit for the value.</param>
        /// <param name="notificationLock">Change notification lock.</param>
        /// <param name="callerName">Caller name for debugging.</param>
        [Obsolete("Should use ctor with full arguments (valueAccessor, readOnlyAccessor, unitType, debugInformation, NotificationLock) or an ObservableValueBuilder.")]
        public ObservableValue(
            IValueAccessor<T> valueAccessor,
            IValueAccessor<bool> readOnlyAccessor,
            UnitType unitType,
            INotificationLock notificationLock = null,
            [CallerMemberName] string callerName = null) :
                this(valueAccessor,
                    readOnlyAccessor,
                    unitType,
                    new DebugInformation(
                        ValueIDGeneratorSingleton.Instance.GetNext(),
                        callerName),
                    notificationLock) {
        }

        /// <summary>
        /// The main constructor that every other constructor chains into; it is the only one not
        /// marked Obsolete.
        /// </summary>
        public ObservableValue(
            IValueAccessor<T> valueAccessor,
            IValueAccessor<bool> readOnlyAccessor,
            UnitType unitType,
            DebugInformation debugInformation,
            INotificationLock notificationLock = null) {

            // Both accessors are checked before any field is assigned, so a failed construction
            // leaves no half-built notifiers.
            if (valueAccessor == null || readOnlyAccessor == null) {
                throw new ArgumentNullException(String.Format("Accessor cannot be null for an {0}.", nameof(ObservableValue<T>)));
            }

            DebugInformation = debugInformation;
            NotificationLock = notificationLock;

            // The four notifiers are built before any accessor is read, and each receives this
            // instance and the same lock.
            _lockable = new PropertyChangedLockable(this, notificationLock);
            _valueLockableChangeHandler = new LockableEventHandler(this, notificationLock);
            _readOnlyLockableChangeHandler = new LockableEventHandler(this, notificationLock);
            _unitLockableChangeHandler = new LockableEventHandler(this, notificationLock);

            _value = valueAccessor;
            _readOnly = readOnlyAccessor;
            _unitType = unitType;
            // Goes through the property setter rather than the field, so the same null rule
            // applies here as for later assignments.
            ValueComparer = new DefaultGenericValueComparer<T>();
            // The test uses "is", so subclasses of DelegatedValueAccessor<T> also get the logging
            // wrapper, while LocalValueAccessor<T> and other accessors use the plain path.
            _internalSetterStrategy = valueAccessor is DelegatedValueAccessor<T> ? 
                new Action<T, T>(InternalSetValueCatch) : 
                new Action<T, T>(InternalSetValueNoCatch);
        }
        #endregion Construction

        #region Functions Overrided

        /// <summary>
        /// Gets the display string for the value set.
        /// </summary>
        /// <returns>The Value of this instance in string.</returns>
        public override string ToString() {
            // A null Value formats as an empty string.
            return String.Format("{0}", Value);
        }

        #endregion Functions Overrided

        #region Functions

        /// <summary>
        /// Lets callers report that a requested value was replaced, for example requested 120 and
        /// stored 100; it does not check read-only or change the value, and it ignores the
        /// notification lock.
        /// </summary>
        public void NotifyValueAdjusted(T requestedValue, T adjustedValue) {
            ValueAdjustedEventArgs<T> eventArgs = new ValueAdjustedEventArgs<T>(requestedValue, adjustedValue);
            ValueAdjusted?.Invoke(this, eventArgs);
        }

        /// <summary>
        /// A null new value is handled before the comparer is asked, so the comparer never sees a
        /// null second argument. For example, current null and new null gives false, current 5 and
        /// new null gives true; for non-nullable value types the null branch is never taken.
        /// </summary>
        protected bool IsValueChangeNeeded(T currentValue, T newValue) {
            if (newValue == null) {
                return currentValue != null;
            }
            return !ValueComparer.Equals(currentValue, newValue);
        }

        /// <summary>
        /// PropertyChanged is raised before ValueChanged, so PropertyChanged handlers run before
        /// ValueChanged handlers.
        /// </summary>
        public void NotifyValuePropertyChanged() {
            NotifyPropertyChanged(ValuePropertyChangedEventArgs);
            _valueLockableChangeHandler.RaiseEvent();
        }

        public void NotifyReadOnlyPropertyChanged() {
            NotifyPropertyChanged(ReadOnlyPropertyChangedEventArgs);
            _readOnlyLockableChangeHandler.RaiseEvent();
        }

        public void NotifyUnitPropertyChanged() {
            NotifyPropertyChanged(UnitPropertyChangedEventArgs);
            _unitLockableChangeHandler.RaiseEvent();
        }

        /// <summary>
        /// Every property notification in this class passes through here to the shared lockable.
        /// </summary>
        protected void NotifyPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs) {
            _lockable.RaisePropertyChanged(propertyChangedEventArgs);
        }

        protected void EnsureNotReadOnly() {
            if (IsReadOnly) { throw new InvalidOperationException("Cannot modify read-only value."); }
        }

        /// <summary>
        /// With no LogHandler assigned, the message is dropped silently.
        /// </summary>
        private void Log(string detail) {
            LogHandler?.Invoke(detail);
        }

        /// <summary>
        /// Equal values return early with no hooks and no events. If the accessor setter throws,
        /// PostHook and the change notification are skipped, and the exception propagates.
        /// </summary>
        private void InternalSetValueNoCatch(T currentValue, T value) {
            if (!IsValueChangeNeeded(currentValue, value)) return;

            // Hooks are optional and receive the new value with this instance's debug information;
            // they do not see the old value.
            DebugInformation.Hook?.PreHook(value, DebugInformation);
            _value.Value = value;
            DebugInformation.Hook?.PostHook(value, DebugInformation);

            NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Only the exception message and the debug name are logged; the bare throw keeps the
        /// original stack trace for the caller.
        /// </summary>
        private void InternalSetValueCatch(T currentValue, T value) {
            try {
                InternalSetValueNoCatch(currentValue, value);
            } catch (Exception ex) {
                Log(String.Format("Debug info {0} : Exception details : {1} ", DebugInformation.FullName, ex.Message));
                throw;
            }
        }

        private void InternalSetValue(T currentValue, T value) {
            _internalSetterStrategy(currentValue, value);
        }

        /// <summary>
        /// Unlike the Value setter, this does not call EnsureNotReadOnly, so it writes even when
        /// IsReadOnly is true; it still skips equal values.
        /// </summary>
        public virtual void SetValue(T value) {
            var currentValue = _value.Value;
            InternalSetValue(currentValue, value);
        }

        #endregion Functions

        #region Debug Information

        /// <summary>
        /// The debug information for this instance.
        /// </summary>
        public DebugInformation DebugInformation { get; set; }

        /// <summary>
        /// Receives the messages from InternalSetValueCatch, so it is only used when the value
        /// accessor is delegated.
        /// </summary>
        public Action<string> LogHandler { get; set; }

        #endregion Debug Information

        #region Dispose

        /// <summary>
        /// Releases the three event handlers; PropertyChanged subscriptions held by the lockable
        /// are not touched here.
        /// </summary>
        public void Dispose() {
            Dispose(true);
        }

        /// <summary>
        /// Called with false, it does nothing, so subclasses overriding it should keep the same
        /// guard.
        /// </summary>
        protected virtual void Dispose(bool disposing) {
            if (!disposing) return;

            _readOnlyLockableChangeHandler.Dispose();
            _unitLockableChangeHandler.Dispose();
            _valueLockableChangeHandler.Dispose();
        }

        #endregion Dispose

        #region Workaround For Inheritance

        /// <summary>
        /// Lets subclasses supply the current value themselves, for example one they already read;
        /// like the public SetValue it skips the read-only check.
        /// </summary>
        protected void SetValue(T currentValue, T value) {
            InternalSetValue(currentValue, value);
        }

        #endregion Workaround For Inheritance

        #region Event Inspection

        /// <summary>
        /// Gets all invoking delegates for a certain event.
        /// </summary>
        internal virtual IEnumerable<System.Delegate> GetEventInvocationList(string eventName) {
            // Names must match exactly, case included; any other name throws
            // NotSupportedException, and "ValueAdjusted" returns null when it has no subscribers.
            switch (eventName) {
                case "ValueChanged":
                    return _valueLockableChangeHandler.GetLockableEventInvocationList();
                case "PropertyChanged":
                    return _lockable.GetPropertyChangedInvocationList();
                case "ReadOnlyChanged":
                    return _readOnlyLockableChangeHandler.GetLockableEventInvocationList();
                case "UnitChanged":
                    return _unitLockableChangeHandler.GetLockableEventInvocationList();
                case "ValueAdjusted":
                    return ValueAdjusted?.GetInvocationList();
                default:
                    throw new NotSupportedException($"Cannot get invocation list for event {eventName} in {GetType().Name}");
            }

        }

        /// <summary>
        /// Writes default(T) straight to the accessor, bypassing the read-only check, the comparer,
        /// the debug hooks and every change notification.
        /// </summary>
        protected void ResetLocalValueToDefault() {
            _value.Value = default(T);
        }
        #endregion Event Inspection
    }
    #endregion ObservableValue
}
