/*
 * Reads and writes one value wherever it is kept: in the accessor itself or behind delegates.
 */
namespace BaseUtil.Net.Value
{
    public interface IValueAccessor<T>
    {
        T Value { get; set; }
    }
}
