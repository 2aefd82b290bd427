/*
 * Stands for another read-only observable list that can be swapped: it reads through to the
 * current list (empty when none), forwards its changes, and reports a reset on each swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace BaseUtil.Net.Collections
{
    public class ProxyReadOnlyObservableList<T> : IObservableReadOnlyList<T>, IDisposable
    {
        #region Fields

        /// <summary>
        /// The list read through; null when none was set or after Dispose, which makes the proxy
        /// read as empty.
        /// </summary>
        private IObservableReadOnlyList<T> _list;

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Properties

        public T this[int index]
        {
            get
            {
                // With no list the proxy has no items, so any index is out of range, matching a
                // Count of zero.
                if (_list == null) throw new ArgumentOutOfRangeException(nameof(index));
                return _list[index];
            }
        }

        public int Count => _list?.Count ?? 0;

        #endregion

        #region Functions

        /// <summary>
        /// Null leaves the proxy empty.
        /// </summary>
        public void Swap(IObservableReadOnlyList<T> list)
        {
            // Unhooking the old list before hooking the new one keeps changes of a replaced list
            // from reaching this proxy's subscribers.
            if (_list != null) _list.CollectionChanged -= OnListChanged;
            _list = list;
            if (_list != null) _list.CollectionChanged += OnListChanged;
            // A reset is raised on every swap, even to the same list or from null to null, and it
            // is raised directly, with no notification lock.
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public IEnumerator<T> GetEnumerator()
        {
            return (_list ?? Enumerable.Empty<T>()).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            if (_list != null) _list.CollectionChanged -= OnListChanged;
            _list = null;
            CollectionChanged = null;
        }

        private void OnListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Changes of the current list are passed on with their own arguments, with this proxy
            // as sender.
            CollectionChanged?.Invoke(this, e);
        }

        #endregion
    }
}
