/*
 * A property showing a value chosen among available values, for reading.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    public interface IReadOnlyChoiceProperty<T> : IPresenterProperty
    {
        T Value { get; }

        UnitType Unit { get; }

        bool IsEmpty { get; }

        /// <summary>
        /// True when the property stands on no choice at all.
        /// </summary>
        bool IsNull { get; }

        IObservableReadOnlyList<T> AvailableValues { get; }
    }
}
