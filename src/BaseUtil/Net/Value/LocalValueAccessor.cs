/*
 * An accessor that keeps the value in itself.
 */
namespace BaseUtil.Net.Value
{
    public class LocalValueAccessor<T> : IValueAccessor<T>
    {
        #region Properties

        public T Value { get; set; }

        #endregion

        #region Construction

        public LocalValueAccessor(T value)
        {
            Value = value;
        }

        #endregion
    }
}
