/*
 * Forwards every member of INumericProperty<T> to a current source that can be replaced at any
 * time, so a screen can stay bound to one object while the data behind it changes. SwapSource
 * moves the PropertyChanged subscription from the old source to the new one. By default it then
 * raises a change event for every exposed property, so bindings re-read them. Between swaps,
 * source events are re-raised with this object as sender. Dispose clears the source and removes
 * the subscription.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A <see cref="SwappableNumericProperty{T}"/> lets you easily swap the source of a numeric value.
    /// </summary>
    public class SwappableNumericProperty<T> : INumericProperty<T>, IDisposable
    {
        /// <summary>
        /// Set only through SwapSource, which rejects null, and cleared by Dispose.
        /// </summary>
        private INumericProperty<T> _source;

        public Color Color => _source.Color;
        public int DecimalDigits => _source.DecimalDigits;
        public T Increment { get => _source.Increment; set => _source.Increment = value; }

        /// <summary>
        /// Gets a list of every increment values that the property supports.
        /// When Value is set to value which are not in Increments list, it adjusts to the nearest one.
        /// </summary>
        public IReadOnlyList<T> Increments => _source.Increments;

        /// <summary>
        /// Gets a value that indicates if this property is available (which means that values are expected to be set).
        /// </summary>
        public bool IsAvailable => _source.IsAvailable;

        public IChoiceProperty<T> IncrementsChoice => _source.IncrementsChoice;

        IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice => IncrementsChoice;

        /// <summary>
        /// Gets a value that indicates if this property is in read-only mode (which means that values have to be set from <see cref="SourceProperty{T}"/>):
        /// </summary>
        public bool IsReadOnly => _source.IsReadOnly;

        /// <summary>
        /// Gets the value which is supported by <see cref="Maximum"/>, nearest to <see cref="Value"/>.
        /// </summary>
        public T Maximum => _source.Maximum;

        /// <summary>
        /// Gets the value which is supported by <see cref="Minimum"/>, nearest to <see cref="Value"/>.
        /// </summary>
        public T Minimum => _source.Minimum;

        /// <summary>
        /// Gets or sets the <see cref="UnitType"/> property, applied to <see cref="Value"/>.
        /// This specifies how data will be printed.
        /// Please note that the type of the value stays the same as the initialization.
        /// </summary>
        public UnitType Unit { get => _source.Unit; set => _source.Unit = value; }

        /// <summary>
        /// Gets or sets the numeric value.
        /// This value is always clipped to be within <see cref="Minimum"/> and <see cref="Maximum"/> boundaries.
        /// </summary>
        public T Value { get => _source.Value; set => _source.Value = value; }

        public event PropertyChangedEventHandler PropertyChanged;

        public SwappableNumericProperty(INumericProperty<T> source)
        {
            // No events are raised here, since nothing can have subscribed to this instance yet.
            SwapSource(source, false);
        }

        public void SwapSource(INumericProperty<T> source, bool raiseAll = true)
        {
            // Checked before Unregister, so a null argument leaves the current source and its
            // subscription untouched.
            source.ThrowIfNull(nameof(source));

            // Unregister runs against the old source and Register against the new one, so swapping
            // in the same instance again still leaves exactly one subscription.
            Unregister();
            _source = source;
            Register();

            // With raiseAll false only the subscription moves, and subscribers are not told that
            // any value changed.
            if (!raiseAll)
                return;

            RaiseAll();
        }

        public void DecrementValue(int delta = 1)
        {
            _source.DecrementValue(delta);
        }

        public void IncrementValue(int delta = 1)
        {
            _source.IncrementValue(delta);
        }

        /// <summary>
        /// Only detaches from the source and clears the reference; it never disposes the source,
        /// and a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (_source != null)
            {
                Unregister();
                _source = null;
            }
        }

        private void Unregister()
        {
            // This guard covers the first SwapSource call from the constructor, when no source is
            // set yet, and any call after Dispose.
            if (_source == null)
                return;

            _source.PropertyChanged -= OnSourcePropertyChanged;
        }

        private void Register()
        {
            if (_source == null)
                return;

            _source.PropertyChanged += OnSourcePropertyChanged;
        }

        private void RaiseAll()
        {
            // The delegate is read once, so handlers added or removed while these events are
            // raised do not affect this round.
            var handler = PropertyChanged;

            if (handler == null)
                return;

            handler(this, new PropertyChangedEventArgs(nameof(DecimalDigits)));
            handler(this, new PropertyChangedEventArgs(nameof(Increment)));
            handler(this, new PropertyChangedEventArgs(nameof(Increments)));
            handler(this, new PropertyChangedEventArgs(nameof(IncrementsChoice)));
            handler(this, new PropertyChangedEventArgs(nameof(Maximum)));
            handler(this, new PropertyChangedEventArgs(nameof(Minimum)));
            handler(this, new PropertyChangedEventArgs(nameof(Unit)));
            handler(this, new PropertyChangedEventArgs(nameof(Color)));
            handler(this, new PropertyChangedEventArgs(nameof(IsAvailable)));
            handler(this, new PropertyChangedEventArgs(nameof(IsReadOnly)));
            // Value comes last of the eleven names, after Minimum, Maximum and Unit have been
            // announced.
            handler(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        /// <summary>
        /// Events from a source that has been swapped out no longer arrive here, because SwapSource
        /// unsubscribed from it.
        /// </summary>
        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
