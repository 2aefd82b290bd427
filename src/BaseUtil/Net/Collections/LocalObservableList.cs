/*
 * A read-only observable list that keeps its own items. Swap replaces them all at once and reports
 * a reset through the notification lock, so inside a locked scope the reset is raised once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Collections
{
    public class LocalObservableList<T> : IObservableReadOnlyList<T>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Items are copied in on construction and on Swap, so later changes to the passed sequence
        /// do not show here.
        /// </summary>
        private readonly List<T> _items;
        /// <summary>
        /// May be null; then Swap raises its reset at once.
        /// </summary>
        private readonly INotificationLock _notificationLock;

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Properties

        public T this[int index] => _items[index];

        public int Count => _items.Count;

        #endregion

        #region Construction

        public LocalObservableList(IEnumerable<T> items, INotificationLock notificationLock = null)
        {
            _items = new List<T>(items);
            _notificationLock = notificationLock;
        }

        #endregion

        #region Functions

        public void Swap(IEnumerable<T> items)
        {
            // The new items are copied before the clear, so passing this list itself, or a query
            // over it, still yields its old items rather than an empty list.
            var newItems = new List<T>(items);
            _items.Clear();
            _items.AddRange(newItems);
            // The list is its own key, so several swaps inside one locked scope give one reset,
            // raised when the outermost scope ends, and subscribers then read the last items.
            if (_notificationLock == null) RaiseReset();
            else _notificationLock.Notify(this, RaiseReset);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            CollectionChanged = null;
        }

        private void RaiseReset()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
    }
}
