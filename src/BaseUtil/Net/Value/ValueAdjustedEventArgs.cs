/*
 * The value a caller asked for and the value that was kept instead.
 */
using System;

namespace BaseUtil.Net.Value
{
    public class ValueAdjustedEventArgs<T> : EventArgs
    {
        #region Properties

        public T RequestedValue { get; }

        public T AdjustedValue { get; }

        #endregion

        #region Construction

        public ValueAdjustedEventArgs(T requestedValue, T adjustedValue)
        {
            RequestedValue = requestedValue;
            AdjustedValue = adjustedValue;
        }

        #endregion
    }
}
