/*
 * Fluent builder of ObservableValue: the value or its accessor, a read-only accessor and a change
 * callback, with the debug information and log handler that the diagnostic settings give. The
 * callback receives the old and the new value after each change.
 */
using System;
using BaseUtil.Net.Id;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Builder
{
    public class ObservableValueBuilder<T>
    {
        #region Fields

        protected readonly DiagnosticBuilder DiagnosticBuilder = new DiagnosticBuilder();
        protected T InitialValue;
        protected bool IsValueSet;
        protected IValueAccessor<T> ValueAccessor;
        protected IValueAccessor<bool> ReadOnlyAccessor;
        protected Action<T, T> Callback;

        #endregion

        #region Properties

        public Action<string> LogHandler { get; set; }

        public string OwnerName { get { return DiagnosticBuilder.OwnerName; } set { DiagnosticBuilder.OwnerName = value; } }

        public IDiagnosticHook DiagnosticHook { get { return DiagnosticBuilder.DiagnosticHook; } set { DiagnosticBuilder.DiagnosticHook = value; } }

        public IIdGenerator<int> IdGenerator { get { return DiagnosticBuilder.IdGenerator; } set { DiagnosticBuilder.IdGenerator = value; } }

        #endregion

        #region Construction

        public ObservableValueBuilder()
        {
            Reset();
        }

        #endregion

        #region Functions

        public ObservableValueBuilder<T> SetValue(T value)
        {
            InitialValue = value;
            IsValueSet = true;
            ValueAccessor = null;
            return this;
        }

        public ObservableValueBuilder<T> SetValue(IValueAccessor<T> accessor)
        {
            ValueAccessor = accessor ?? throw new ArgumentNullException(nameof(accessor));
            return this;
        }

        public ObservableValueBuilder<T> SetCallback(Action<T, T> callback)
        {
            Callback = callback;
            return this;
        }

        public ObservableValueBuilder<T> SetReadOnly(IValueAccessor<bool> accessor)
        {
            ReadOnlyAccessor = accessor;
            return this;
        }

        /// <summary>
        /// Clears the value settings; the diagnostic settings and log handler stay.
        /// </summary>
        public virtual void Reset()
        {
            InitialValue = default(T);
            IsValueSet = false;
            ValueAccessor = null;
            ReadOnlyAccessor = null;
            Callback = null;
        }

        public ObservableValue<T> BuildResult(string debugName = null)
        {
            var value = new ObservableValue<T>(ValueAccessor ?? new LocalValueAccessor<T>(InitialValue), BuildReadOnlyAccessor(), UnitType.None, DiagnosticBuilder.Build(debugName));
            return Complete(value);
        }

        protected IValueAccessor<bool> BuildReadOnlyAccessor()
        {
            return ReadOnlyAccessor ?? new LocalValueAccessor<bool>(false);
        }

        /// <summary>
        /// Gives the built value the log handler and hooks the callback to its changes.
        /// </summary>
        protected TValue Complete<TValue>(TValue value) where TValue : ObservableValue<T>
        {
            value.LogHandler = LogHandler;
            var callback = Callback;
            if (callback == null) return value;
            var oldValue = value.Value;
            value.ValueChanged += (sender, e) =>
            {
                var newValue = value.Value;
                var previous = oldValue;
                oldValue = newValue;
                callback(previous, newValue);
            };
            return value;
        }

        #endregion
    }
}
