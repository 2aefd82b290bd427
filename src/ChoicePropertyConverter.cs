/*
 * Adapts an existing IChoiceProperty<TSource> into an IChoiceProperty<TDestination> without
 * copying its state. Value and AvailableValues are converted on the fly, and every other member
 * reads straight from the source. A trigger watches the source's AvailableValues property and
 * re-points the converted list whenever the source reports a change to it. All PropertyChanged
 * events of the source are forwarded unchanged, with this object as sender.
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;

namespace BaseUtil.Net.Value.Presentation
{
    public class ChoicePropertyConverter<TSource, TDestination> : IChoiceProperty<TDestination>, IDisposable
    {
        /// <summary>
        /// Not readonly because Dispose clears it; IsNull reports true once that has happened.
        /// </summary>
        private IChoiceProperty<TSource> _source;
        private readonly IConverter<TDestination, TSource> _converter;

        /// <summary>
        /// This is the converted view of the source's AvailableValues; when the source list
        /// changes, it is re-pointed to the new list, not rebuilt.
        /// </summary>
        private Collections.SynchronizedObservableReadOnlyList<TDestination, TSource> _convertedAvailableItems;
        private PropertyChangeActionTrigger _availableValuesTrigger;

        public event PropertyChangedEventHandler PropertyChanged;

        public Collections.IObservableReadOnlyList<TDestination> AvailableValues => _convertedAvailableItems;

        public TDestination Value
        {
            get => _converter.ConvertBack(_source.Value);
            set => _source.Value = _converter.Convert(value);
        }

        public UnitType Unit => _source.Unit;

        public bool IsEmpty => _source.IsEmpty;

        public bool IsNull => _source == null;

        public Color Color => _source.Color;

        public bool IsAvailable => _source.IsAvailable;

        public bool IsReadOnly => _source.IsReadOnly;

        public DebugInformation DebugInformation
        {
            get => _source.DebugInformation;
            set { _source.DebugInformation = value; }
        }

        public ChoicePropertyConverter(IConverter<TDestination, TSource> converter, IChoiceProperty<TSource> source)
        {
            converter.ThrowIfNull(nameof(converter));

            _converter = converter;
            _source = source;
            // source must be non-null, since its AvailableValues is read here.
            _convertedAvailableItems = new Collections.SynchronizedObservableReadOnlyList<TDestination, TSource>(_source.AvailableValues, converter);
            // When the source raises a change for AvailableValues, this calls
            // OnChoiceAvailableValuesChanged so the converted list follows the source's current
            // list.
            _availableValuesTrigger = new PropertyChangeActionTrigger(_source, "AvailableValues", OnChoiceAvailableValuesChanged);
            _source.PropertyChanged += OnSourcePropertyChanged;
        }

        public void SelectNext()
        {
            _source.SelectNext();
        }

        public void SelectPrevious()
        {
            _source.SelectPrevious();
        }

        public void SelectFirst()
        {
            _source.SelectFirst();
        }

        public void SelectLast()
        {
            _source.SelectLast();
        }

        /// <summary>
        /// Removes the subscription, the trigger and the converted list, but never disposes the
        /// source, which was supplied by the caller.
        /// </summary>
        public void Dispose()
        {
            if (_source != null)
            {
                _source.PropertyChanged -= OnSourcePropertyChanged;
                _source = null;
            }

            _availableValuesTrigger?.Dispose();
            _availableValuesTrigger = null;

            _convertedAvailableItems?.Dispose();
            _convertedAvailableItems = null;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        private void OnChoiceAvailableValuesChanged(object obj)
        {
            UpdateSourceAvailableValues();
        }

        private void UpdateSourceAvailableValues()
        {
            _convertedAvailableItems.SetObservableList(_source.AvailableValues);
        }
    }
}
