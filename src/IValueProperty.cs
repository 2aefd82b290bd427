/*
 * A property showing one value that a view can read and write.
 */
namespace BaseUtil.Net.Value.Presentation
{
    public interface IValueProperty<T> : IPresenterProperty
    {
        T Value { get; set; }
    }
}
