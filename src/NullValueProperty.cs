/*
 * A placeholder value property for a missing value: it reads as default(T), is unavailable and
 * read-only, and throws InvalidOperationException on any write.
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Utilities;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A <see cref="NullValueProperty{T}"/> with null values.
    /// </summary>
    /// <typeparam name="T">Type of the value.</typeparam>
    public class NullValueProperty<T> : IValueProperty<T>
    {
        /// <summary>
        /// Empty value property instance. Use it instead of null.
        /// </summary>
        public static NullValueProperty<T> EmptyValueProperty = new NullValueProperty<T>();

        /// <summary>
        /// Set only through the constructor; the shared EmptyValueProperty uses the default Color.
        /// </summary>
        public Color Color { get; }

        /// <summary>
        /// Gets a value that indicates if this property is available (which means that values are expected to be set).
        /// </summary>
        public bool IsAvailable => false;

        /// <summary>
        /// Gets a value that indicates if this property is in read-only mode (which means that values have to be set from <see cref="SourceValueProperty{T}"/>).
        /// </summary>
        public bool IsReadOnly => true;

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public T Value
        {
            get => default(T);
            set => throw new InvalidOperationException("Should not change readonly property.");
        }

        /// <summary>
        /// Adding or removing handlers does nothing, so subscribers are never called.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }

        public NullValueProperty(Color color = new Color())
        {
            Color = color;
        }
    }
}
