/*
 * A property showing a value chosen among available values, which a view can change.
 */
namespace BaseUtil.Net.Value.Presentation
{
    public interface IChoiceProperty<T> : IReadOnlyChoiceProperty<T>
    {
        new T Value { get; set; }

        DebugInformation DebugInformation { get; set; }

        void SelectNext();

        void SelectPrevious();

        void SelectFirst();

        void SelectLast();
    }
}
