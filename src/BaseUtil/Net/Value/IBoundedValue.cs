/*
 * An observable value kept within a minimum and a maximum and snapped to a resolution.
 */
using System;

namespace BaseUtil.Net.Value
{
    public interface IBoundedValue<T> : IObservableValue<T> where T : IComparable
    {
        T Minimum { get; set; }

        T Maximum { get; set; }

        T Resolution { get; set; }

        /// <summary>
        /// False when the value is not snapped to any step.
        /// </summary>
        bool HasValidResolution { get; }

        bool IsValueOutOfBound(T value);
    }
}
