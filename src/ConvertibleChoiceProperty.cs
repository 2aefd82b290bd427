/*
 * Exposes a choice of TValue items as a choice of TProperty by wrapping an internal
 * ChoiceProperty<TValue> and converting values as they pass in and out. Reads of Value go through
 * ConvertBack and writes go through Convert. AvailableValues is a synchronized list that converts
 * each item of the wrapped choice's list. Selection moves, colour, availability, read-only state,
 * debug data, logger, source ownership and the change callback pass straight to the inner
 * property, whose PropertyChanged events are re-raised
 * with this object as sender. Replacing ChoiceValue re-points the converted list and the inner
 * property inside one scope of a shared notification lock.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    public class ConvertibleChoiceProperty<TValue, TProperty> : IChoiceProperty<TProperty>, IDisposable
    {
        /// <summary>
        /// Convert maps TProperty to TValue for writes; ConvertBack maps TValue to TProperty for
        /// reads and for each entry of AvailableValues.
        /// </summary>
        private readonly IConverter<TProperty, TValue> _converter;
        private readonly ChoiceProperty<TValue> _localChoiceProperty;
        private readonly SynchronizedObservableReadOnlyList<TProperty, TValue> _localObservableList;
        /// <summary>
        /// This lock is created from the inner property's lock and shared with the converted list,
        /// so list re-points and choice swaps can be grouped under one scope.
        /// </summary>
        private readonly NotificationLock _notificationLock;

        public IObservableReadOnlyList<TProperty> AvailableValues => _localObservableList;

        public ConvertibleChoiceProperty(IChoiceValue<TValue> choiceValue, INotificationLock notificationLock,
            IConverter<TProperty, TValue> converter, [CallerMemberName] string callerName = null,
            IObservableValue<bool> externalReadOnly = null, Action valueChangedCallback = null)
        {
            if (converter == null) throw new ArgumentNullException($"ChoiceProperty ctor : The converter \"{nameof(converter)}\" has to be non null. ");

            _converter = converter;
            // This must run before the next line, because the NotificationLock property read there
            // returns the lock held by _localChoiceProperty.
            _localChoiceProperty = new ChoiceProperty<TValue>(choiceValue, notificationLock, callerName, externalReadOnly, valueChangedCallback);
            _notificationLock = new NotificationLock(NotificationLock);
            // choiceValue must be non-null, since its AvailableValues is read here to seed the
            // converted list.
            _localObservableList = new SynchronizedObservableReadOnlyList<TProperty, TValue>(choiceValue.AvailableValues, converter, _notificationLock);

            _localChoiceProperty.PropertyChanged += OnLocalChoicePropertyPropertyChanged;
        }

        private void OnLocalChoicePropertyPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        public IChoiceValue<TValue> ChoiceValue
        {
            get => _localChoiceProperty.ChoiceValue;
            set
            {
                // Both the list re-point and the choice swap run inside a single scope of the lock
                // that is shared with the converted list.
                using (_notificationLock.GetLockedScope())
                {
                    // A null choice leaves the converted list on its previous source while the
                    // inner property drops its choice.
                    if (value != null)
                    {
                        _localObservableList.SetObservableList(value.AvailableValues);
                    }
                    _localChoiceProperty.ChoiceValue = value;
                }
            }
        }

        public UnitType Unit => _localChoiceProperty.Unit;

        public bool IsEmpty => _localChoiceProperty.IsEmpty;

        /// <summary>
        /// True when the inner property is missing, when the inner property reports IsNull itself,
        /// or when no converter is set.
        /// </summary>
        public bool IsNull => _localChoiceProperty?.IsNull != false || _converter == null;

        public void SelectNext()
        {
            _localChoiceProperty.SelectNext();
        }

        public void SelectPrevious()
        {
            _localChoiceProperty.SelectPrevious();
        }

        public void SelectFirst()
        {
            _localChoiceProperty.SelectFirst();
        }

        public void SelectLast()
        {
            _localChoiceProperty.SelectLast();
        }
        public TProperty Value
        {
            get
            {
                return _converter.ConvertBack(_localChoiceProperty.Value);
            }
            set
            {
                // The converted value goes to the inner setter, which throws when the inner
                // property is read-only and the converted value is non-null.
                _localChoiceProperty.Value = _converter.Convert(value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Color Color
        {
            get => _localChoiceProperty.Color;
            set => _localChoiceProperty.Color = value;
        }

        public bool IsAvailable
        {
            get => _localChoiceProperty.IsAvailable;
            set => _localChoiceProperty.IsAvailable = value;
        }

        public bool IsReadOnly
        {
            get => _localChoiceProperty.IsReadOnly;
            set => _localChoiceProperty.IsReadOnly = value;
        }

        public DebugInformation DebugInformation
        {
            get => _localChoiceProperty.DebugInformation;
            set => _localChoiceProperty.DebugInformation = value;
        }

        /// <summary>
        /// Held by the inner property, which disposes the source with itself when this is true.
        /// </summary>
        public bool IsSourceOwner
        {
            get => _localChoiceProperty.IsSourceOwner;
            internal set => _localChoiceProperty.IsSourceOwner = value;
        }

        public ILogger Logger
        {
            get => _localChoiceProperty.Logger;
            set => _localChoiceProperty.Logger = value;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        /// <summary>
        /// Unsubscribes before disposing the inner property, so this object stops forwarding its
        /// events; the converted list and the lock are disposed after it.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_localChoiceProperty != null)
                {
                    _localChoiceProperty.PropertyChanged -= OnLocalChoicePropertyPropertyChanged;
                    _localChoiceProperty.Dispose();
                }
                _localObservableList?.Dispose();
                _notificationLock?.Dispose();
            }
        }

        /// <summary>
        /// Returns the inner property's lock, not the lock this class creates from it.
        /// </summary>
        internal INotificationLock NotificationLock => _localChoiceProperty.NotificationLock;

        public void UpdateDebugInformation(string nameSpace = null, [CallerMemberName] string ownerName = null)
        {
            _localChoiceProperty.UpdateDebugInformation(nameSpace, ownerName);
        }
    }
}
