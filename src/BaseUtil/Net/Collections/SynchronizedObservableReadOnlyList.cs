/*
 * A read-only view of a source list whose items are converted one by one, as they are read,
 * through the converter's ConvertBack. Any change of the source, or a new source, is reported as a
 * reset, through the notification lock when one is given.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Presentation;

namespace BaseUtil.Net.Collections
{
    public class SynchronizedObservableReadOnlyList<TDestination, TSource> : IObservableReadOnlyList<TDestination>, IDisposable
    {
        #region Fields

        /// <summary>
        /// Its ConvertBack turns each source item into a destination item; it is required, so the
        /// constructor throws on null.
        /// </summary>
        private readonly IConverter<TDestination, TSource> _converter;
        private readonly INotificationLock _notificationLock;
        /// <summary>
        /// Null makes the list empty: Count is zero and enumeration yields nothing.
        /// </summary>
        private IObservableReadOnlyList<TSource> _source;

        #endregion

        #region Events

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        #endregion

        #region Properties

        /// <summary>
        /// Nothing is cached: every read converts the source item again, so a converter whose
        /// settings change gives new results on the next read.
        /// </summary>
        public TDestination this[int index] => _converter.ConvertBack(_source[index]);

        public int Count => _source?.Count ?? 0;

        #endregion

        #region Construction

        public SynchronizedObservableReadOnlyList(IObservableReadOnlyList<TSource> source, IConverter<TDestination, TSource> converter, INotificationLock notificationLock = null)
        {
            _converter = converter ?? throw new ArgumentNullException(nameof(converter));
            _notificationLock = notificationLock;
            // No reset is raised here, as no one can have subscribed yet.
            SetSource(source);
        }

        #endregion

        #region Functions

        public void SetObservableList(IObservableReadOnlyList<TSource> source)
        {
            SetSource(source);
            // Unlike the constructor, a new source is reported, since all items seen by
            // subscribers may now differ.
            NotifyReset();
        }

        public IEnumerator<TDestination> GetEnumerator()
        {
            // Count is read on each pass, so the loop follows the source's current length.
            for (var i = 0; i < Count; i++)
            {
                yield return this[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Dispose()
        {
            SetSource(null);
            CollectionChanged = null;
        }

        private void SetSource(IObservableReadOnlyList<TSource> source)
        {
            // Unhooking before replacing keeps an old source from raising resets here; Dispose
            // passes null to unhook for good.
            if (_source != null) _source.CollectionChanged -= OnSourceChanged;
            _source = source;
            if (_source != null) _source.CollectionChanged += OnSourceChanged;
        }

        private void OnSourceChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyReset();
        }

        private void NotifyReset()
        {
            // This list is the key, so several source changes inside one locked scope collapse
            // into one reset.
            if (_notificationLock == null) RaiseReset();
            else _notificationLock.Notify(this, RaiseReset);
        }

        private void RaiseReset()
        {
            CollectionChanged?.Invoke(this, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        #endregion
    }
}
