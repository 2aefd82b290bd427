/*
 * A property showing a number in a unit, which a view can set, step and show in another unit.
 */
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    public interface INumericProperty<T> : IReadOnlyNumericProperty<T>
    {
        new T Value { get; set; }

        new UnitType Unit { get; set; }

        new T Increment { get; set; }

        new IChoiceProperty<T> IncrementsChoice { get; }

        void IncrementValue(int delta = 1);

        void DecrementValue(int delta = 1);
    }
}
