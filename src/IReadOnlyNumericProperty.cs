/*
 * A property showing a number in a unit, with its limits, its decimal digits and the increments it
 * can be stepped by, for reading.
 */
using System.Collections.Generic;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    public interface IReadOnlyNumericProperty<T> : IPresenterProperty
    {
        T Value { get; }

        UnitType Unit { get; }

        T Minimum { get; }

        T Maximum { get; }

        int DecimalDigits { get; }

        T Increment { get; }

        IReadOnlyList<T> Increments { get; }

        IReadOnlyChoiceProperty<T> IncrementsChoice { get; }
    }
}
