/*
 * A placeholder numeric property that stands in for a missing value. Every numeric reading is
 * default(T), the property is unavailable and read-only, and every setter and step method throws
 * InvalidOperationException. Its colour and unit are fixed at construction and are also handed to
 * the NullChoiceProperty it exposes as IncrementsChoice. Change events accept handlers but never
 * call them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A <see cref="NumericProperty{T}"/> with null values.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public class NullNumericProperty<T> : INumericProperty<T>
    {
        /// <summary>
        /// Holds a single default(T) entry rather than nothing, so Increments has Count 1; for int
        /// that list is [0].
        /// </summary>
        private readonly List<T> _emptyIncrements;
        private readonly UnitType _unit;

        /// <summary>
        /// Empty numeric property instance. Use it instead of null.
        /// </summary>
        public static NullNumericProperty<T> EmptyNumericProperty = new NullNumericProperty<T>();

        public Color Color { get; }
        public int DecimalDigits => 0;

        /// <summary>
        /// Gets or sets an increment for property <see cref="Value"/>.
        /// </summary>
        public T Increment
        {
            get => default(T);
            set => throw new InvalidOperationException("Should not change readonly property.");
        }

        public IReadOnlyList<T> Increments => _emptyIncrements;
        
        /// <summary>
        /// A NullChoiceProperty with the same colour and unit, so its AvailableValues is empty even
        /// though Increments holds one entry.
        /// </summary>
        public IChoiceProperty<T> IncrementsChoice { get; }

        /// <summary>
        /// An explicit read-only interface member that returns the same instance as
        /// IncrementsChoice.
        /// </summary>
        IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice => IncrementsChoice;

        /// <summary>
        /// Gets a value that indicates if this property is available (which means that values are expected to be set).
        /// </summary>
        public bool IsAvailable => false;

        /// <summary>
        /// Gets a value that indicates if this property is in read-only mode (which means that values have to be set from <see cref="SourceProperty{T}"/>).
        /// </summary>
        public bool IsReadOnly => true;

        /// <summary>
        /// Gets the maximum value that a property value can take.  
        /// </summary>
        public T Maximum => default(T);

        /// <summary>
        /// Gets the minimum value that a property value can take.  
        /// </summary>
        public T Minimum => default(T);

        /// <summary>
        /// Gets or sets the <see cref="UnitType"/> property, applied to <see cref="Value"/>.
        /// This specifies how data will be printed.
        /// Please note that the type of the value stays the same as the initialization.
        /// </summary>
        public UnitType Unit
        {
            get => _unit;
            // The unit can only be chosen through the constructor; any later set throws, even if
            // it passes the current unit.
            set => throw new InvalidOperationException("Should not change readonly property.");
        }

        /// <summary>
        /// Gets or sets the numeric value.
        /// This value is always clipped to be within <see cref="Minimum"/> and <see cref="Maximum"/> boundaries.
        /// </summary>
        public T Value
        {
            get => default(T);
            set => throw new InvalidOperationException("Should not change readonly property.");
        }

        /// <summary>
        /// Subscriptions are ignored, and no event is ever raised because no value can change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        public NullNumericProperty(Color color = new Color(), UnitType unit = UnitType.None)
        {
            Color = color;
            _unit = unit;
            _emptyIncrements = new List<T>() { default(T) };
            IncrementsChoice = new NullChoiceProperty<T>(color, unit);
        }

        /// <summary>
        /// Both step methods throw for any delta, including zero.
        /// </summary>
        public void DecrementValue(int delta = 1)
        {
            throw new InvalidOperationException("Should not change readonly property.");
        }

        public void IncrementValue(int delta = 1)
        {
            throw new InvalidOperationException("Should not change readonly property.");
        }
    }
}
