/*
 * A property showing a list of items for reading.
 */
using System.Collections.Generic;

namespace BaseUtil.Net.Value.Presentation
{
    public interface IReadOnlyListProperty<T> : IPresenterProperty
    {
        IReadOnlyList<T> Items { get; }
    }
}
