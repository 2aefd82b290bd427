/*
 * A list that can be read but not written by its holder, and that reports its changes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace BaseUtil.Net.Collections
{
    public interface IObservableReadOnlyList<T> : IReadOnlyList<T>, INotifyCollectionChanged
    {
    }
}
