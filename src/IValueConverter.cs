/*
 * Converts a value for display and back for storing; Changed tells that the mapping changed.
 */
using System;

namespace BaseUtil.Net.Value.Presentation
{
    public interface IValueConverter<T>
    {
        event EventHandler Changed;

        T Convert(T value);

        T ConvertBack(T value);
    }
}
