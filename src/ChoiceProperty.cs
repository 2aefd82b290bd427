/*
 * Presents an IChoiceValue<T> as a bindable property: it reads and writes the selected value,
 * mirrors the choice's available items through a proxy list, and forwards selection moves to the
 * choice. The choice can be swapped after construction; the proxy list is then pointed at the new
 * items, and change events for IsAvailable, Value and AvailableValues follow. Writes through Value
 * check read-only state and run debug hooks, while SetValue skips both. In either case logging is
 * paused during the write, and an optional callback fires only when the stored value really
 * changed.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    public class ChoiceProperty<T> : PresenterProperty, IChoiceProperty<T>
    {
        /// <summary>
        /// This stays the same object for the property's whole lifetime, so bindings to
        /// AvailableValues survive a swap of the underlying choice.
        /// </summary>
        private readonly ProxyReadOnlyObservableList<T> _proxyObservableList;
        private readonly Action _valueChangedCallback;
        private IChoiceValue<T> _localChoiceValue;

        public bool IsEmpty => _localChoiceValue.IsEmpty;

        public bool IsNull => _localChoiceValue == null;

        public IObservableReadOnlyList<T> AvailableValues => _proxyObservableList;

        public ChoiceProperty(IChoiceValue<T> choiceValue, INotificationLock notificationLock, [CallerMemberName] string callerName = null, IObservableValue<bool> externalReadOnly = null,
            Action valueChangedCallback = null) : base(notificationLock, callerName, false, new Color(), externalReadOnly)
        {
            _proxyObservableList = new ProxyReadOnlyObservableList<T>();
            _valueChangedCallback = valueChangedCallback;
            // The no-events variant is used because no handler can be attached to this instance
            // yet during construction.
            SetChoiceValueNoEvents(choiceValue);
        }

        /// <summary>
        /// Gets or sets the value. Note that this setter DOES NOT have any side effects on the numeric property.
        /// For example, if the new value is not part of AvailableValues, an exception will be thrown.
        /// Use SelectPrevious() or SelectNext() to adjust the value on nearest available value.
        /// </summary>
        public T Value
        {
            get => ChoiceValue.Value;
            set
            {
                DebugInformation.Hook?.PreHook(value, DebugInformation);
                // A null value is let through even when read-only; only non-null writes are
                // refused.
                if (IsReadOnly && value != null)
                    throw new InvalidOperationException("The value you are trying to modify is ReadOnly. You can't modify the value :" + DebugInformation.FullName);
                InternalSetValue(value);
                DebugInformation.Hook?.PostHook(value, DebugInformation);
            }
        }

        public UnitType Unit => _localChoiceValue.Unit;

        public virtual IChoiceValue<T> ChoiceValue
        {
            get => _localChoiceValue;
            set => InternalSetChoiceValue(value);
        }

        public bool IsSourceOwner { get; internal set; }

        public override string ToString()
        {
            return $"{Value}";
        }

        public void SetValue(T value)
        {
            // Bypasses both the read-only check and the debug hooks of the Value setter.
            InternalSetValue(value);
        }

        private void InternalSetValue(T value)
        { 
            bool activateLog = Logger.IsEnabled;
            DeactivateLog();
            try
            {
                var oldValue = ChoiceValue.Value;
                ChoiceValue.Value = value;
                // Compares against what the choice holds after the write, so the callback fires
                // only if the stored value actually moved; for example, writing 5 over 5 does not
                // fire it.
                if (!DefaultGenericValueComparer<T>.AreEquals(oldValue, ChoiceValue.Value))
                {
                    _valueChangedCallback?.Invoke();
                }
            }
            finally
            {
                // Also runs when the choice refuses the value, so logging is not left off.
                if (activateLog)
                    ActivateLog();
            }
            this.LogSetValue(value);
        }

        private void InternalSetChoiceValue(IChoiceValue<T> choiceValue)
        {
            // A reference comparison, so assigning the same choice again raises no events.
            if (_localChoiceValue == choiceValue)
                return;
            SetChoiceValueNoEvents(choiceValue);

            RaisePropertyChanged(nameof(IsAvailable));
            RaisePropertyChanged(nameof(Value));
            RaisePropertyChanged(nameof(AvailableValues));
        }

        private void SetChoiceValueNoEvents(IChoiceValue<T> choiceValue)
        {
            // Detaching first stops events from the previous choice reaching this property once it
            // has been replaced.
            UnregisterFromPropertyChanged();
            _localChoiceValue = choiceValue;
            // For a null choice, Swap receives null and IsNull then reports true.
            _proxyObservableList.Swap(choiceValue?.AvailableValues);
            RegisterToPropertyChanged(_localChoiceValue);
        }

        public void SelectNext()
        {
            _localChoiceValue.SelectNext();
        }

        public void SelectPrevious()
        {
            _localChoiceValue.SelectPrevious();
        }

        public void SelectFirst()
        {
            _localChoiceValue.SelectFirst();
        }

        public void SelectLast()
        {
            _localChoiceValue.SelectLast();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnregisterFromPropertyChanged();
                _proxyObservableList?.Dispose();
                // The wrapped choice is disposed only when this property was marked as its owner,
                // and only if it implements IDisposable.
                if (IsSourceOwner)
                    DisposeSource();
            }
            base.Dispose(disposing);
        }

        private void DisposeSource()
        {
            (ChoiceValue as IDisposable)?.Dispose();
        }

        protected override bool IsValueReadOnly()
        {
            // Read-only state comes from the current choice, so it can change when the choice is
            // swapped.
            return _localChoiceValue.IsReadOnly;
        }
    }
}
