/*
 * A value converter that keeps values as they are, both ways, and never changes.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    public class NullValueConverter<T> : IValueConverter<T>
    {
        #region Events

        public event EventHandler Changed { add { } remove { } }

        #endregion

        #region Functions

        public T Convert(T value)
        {
            return value;
        }

        public T ConvertBack(T value)
        {
            return value;
        }

        #endregion
    }
}
