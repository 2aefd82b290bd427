/*
 * Steps a value by the increment selected in a choice property that the derived strategy fills:
 * Increment adds the increment times delta, Decrement subtracts it. Computed in decimal, so any
 * numeric T works.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    public abstract class BaseIncrementerStrategy<T> where T : IComparable
    {
        #region Fields

        protected ChoiceProperty<T> _increments;

        #endregion

        #region Functions

        public T Increment(T value, int delta)
        {
            return Step(value, delta);
        }

        public T Decrement(T value, int delta)
        {
            return Step(value, -delta);
        }

        private T Step(T value, int delta)
        {
            return NumericHelper.FromDecimal<T>(NumericHelper.ToDecimal(value) + NumericHelper.ToDecimal(_increments.Value) * delta);
        }

        #endregion
    }
}
