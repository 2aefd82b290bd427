/*
 * Exposes an observable source value as a bindable Value of the same type, passed through a
 * two-way converter that defaults to NullValueConverter. Writes go through InternalSetValue under
 * a locked notification scope and ConvertBack. The change callback runs only when the stored
 * source value really changed. Replacing ObservableValue moves the change subscription to the new
 * source and announces Value. A converter Changed event also announces Value. Disposing detaches
 * the converter, disposes the source only when IsSourceOwner is set, and disposes the property's
 * own NotificationLock.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;

namespace BaseUtil.Net.Value.Presentation
{
    public class ValueProperty<T> : PresenterProperty, IValueProperty<T>
    {
        public bool IsSourceOwner { get; internal set; }

        /// <summary>
        /// The setter does nothing when given the same instance. Otherwise it resubscribes and
        /// raises PropertyChanged for Value, because the visible value now comes from a different
        /// source.
        /// </summary>
        public IObservableValue<T> ObservableValue
        {
            get { return _observableValue; }
            set
            {
                if (ReferenceEquals(_observableValue, value))
                {
                    return;
                }
                SetObservableValueNoEvents(value);
                RaisePropertyChanged(nameof(Value));
            }
        }

        public T Value
        {
            // Each read converts the current source value, so a converter that changes its mapping
            // is seen on the next read.
            get { return _converter.Convert(_observableValue.Value); }
            set
            {
                // Only this setter enforces IsReadOnly. SetValue below writes without that check.
                if (IsReadOnly) throw new InvalidOperationException("The value you are trying to modify is ReadOnly. You can't modify the value :" + DebugInformation.FullName);
                InternalSetValue(value);
            }
        }

        /// <summary>
        /// Wraps the given lock in a new NotificationLock that this property owns and disposes.
        /// callerName is filled by the compiler with the calling member's name when it is omitted.
        /// </summary>
        public ValueProperty(IObservableValue<T> observableValue,
                             INotificationLock notificationLock,
                             [CallerMemberName]string callerName = null,
                             IValueConverter<T> converter = null,
                             IObservableValue<bool> externalReadOnly = null,
                             Action valueChangedCallback = null)
            : this(observableValue,new NotificationLock( notificationLock), callerName, converter, externalReadOnly, valueChangedCallback)
        {
        }

        private ValueProperty(IObservableValue<T> observableValue,
                              NotificationLock notificationLock,
                              string callerName,
                              IValueConverter<T> converter,
                              IObservableValue<bool> externalReadOnly,
                              Action valueChangedCallback)
            :
            base(notificationLock, callerName, false, default(Color), externalReadOnly)
        {
            _notificationLock = notificationLock;
            _valueChangedCallback = valueChangedCallback;
            // The source is subscribed before the converter is assigned. A null converter falls
            // back to NullValueConverter, so _converter is never null once construction finishes.
            SetObservableValueNoEvents(observableValue);
            _converter = converter ?? new NullValueConverter<T>();
            _converter.Changed += OnConverterChanged;
        }

        public override string ToString()
        {
            return $"{Value}";
        }

        public void SetValue(T value)
        {
            InternalSetValue(value);
        }

        private void InternalSetValue(T value)
        {
            // Logging is switched off while the source is written, then switched back on only if
            // it was enabled before. A single LogSetValue entry records the write.
            using (_notificationLock.GetLockedScope())
            {
                var enabled = Logger.IsEnabled;
                DeactivateLog();
                var oldValue = _observableValue.Value;
                _observableValue.Value = _converter.ConvertBack(value);
                // The comparison is made on the source-side values after ConvertBack. For example,
                // if the converter maps 5 and 6 to the same stored value, setting 6 while 5 is
                // stored does not run the callback.
                if (!DefaultGenericValueComparer<T>.AreEquals(oldValue, _observableValue.Value))
                {
                    _valueChangedCallback?.Invoke();
                }
                if (enabled) ActivateLog();
                LogSetValue(value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_converter != null) _converter.Changed -= OnConverterChanged;
                // The source is disposed only when this property owns it and only when it
                // implements IDisposable.
                if (IsSourceOwner) DisposeSource();
                _notificationLock?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void DisposeSource()
        {
            (ObservableValue as IDisposable)?.Dispose();
        }

        protected override bool IsValueReadOnly()
        {
            return _observableValue.IsReadOnly;
        }

        private void OnConverterChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(Value));
        }

        /// <summary>
        /// Unsubscribing from the old source first keeps a replaced source from still raising Value
        /// changes on this property.
        /// </summary>
        private void SetObservableValueNoEvents(IObservableValue<T> value)
        {
            UnregisterFromPropertyChanged();
            _observableValue = value;
            RegisterToPropertyChanged(_observableValue);
        }

        private readonly IValueConverter<T> _converter;
        private IObservableValue<T> _observableValue;
        private readonly NotificationLock _notificationLock;
        private readonly Action _valueChangedCallback;
    }
}
