/*
 * An observable value chosen among a list of available items.
 */
using BaseUtil.Net.Collections;

namespace BaseUtil.Net.Value
{
    public interface IChoiceValue<T> : IObservableValue<T>
    {
        IObservableReadOnlyList<T> AvailableValues { get; }

        bool IsEmpty { get; }

        void SelectNext();

        void SelectPrevious();

        void SelectFirst();

        void SelectLast();
    }
}
