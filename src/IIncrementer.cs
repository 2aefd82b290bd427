/*
 * Steps a numeric value by an increment chosen among a list of increments.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    public interface IIncrementer<T> : IDisposable
    {
        /// <summary>
        /// The available increments; its Value is the increment in use.
        /// </summary>
        IChoiceProperty<T> Increments { get; }

        T Resolution { get; set; }

        T Increment(T value, int delta);

        T Decrement(T value, int delta);

        bool IsCompatibleWithResolution(T resolution);
    }
}
