/*
 * A numeric property copied from an existing one, whose Value setter drops any value outside its
 * bounds instead of passing it on.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    internal class DoNotClipNumericProperty<T> : NumericProperty<T> where T : IComparable
    {
        public override T Value
        {
            get => base.Value;
            set => SetValueIfWithinBoundaries(value);
        }

        public DoNotClipNumericProperty(NumericProperty<T> numericProperty) : base(numericProperty)
        {

        }

        /// <summary>
        /// The bound check is made on UnitConverter.ConvertBack(value), not on the raw argument. An
        /// out-of-range value returns without any assignment, exception or event from this class.
        /// </summary>
        private void SetValueIfWithinBoundaries(T value)
        {
            // If the value is out of bound, do not assign
            if (BoundedValue.IsValueOutOfBound(UnitConverter.ConvertBack(value)))
                return;

            base.Value = value;
        }
    }
}
