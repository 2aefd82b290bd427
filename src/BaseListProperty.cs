/*
 * Base of list properties: holds an observable list and calls OnItemsPropertyChanged whenever the
 * list changes, until disposed.
 */
using System.Collections.Specialized;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;

namespace BaseUtil.Net.Value.Presentation
{
    public abstract class BaseListProperty<T> : PresenterProperty
    {
        #region Properties

        protected ObservableList<T> ObservableList { get; }

        #endregion

        #region Construction

        protected BaseListProperty(ObservableList<T> observableList, INotificationLock notificationLock)
            : base(notificationLock)
        {
            ObservableList = observableList;
            // Every change of the list, of any kind, leads to one OnItemsPropertyChanged call; the
            // handler is a method of this instance, so the list keeps a reference to it until
            // Dispose removes it.
            ObservableList.CollectionChanged += OnCollectionChanged;
        }

        #endregion

        #region Functions

        protected abstract void OnItemsPropertyChanged();

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing on the disposing path keeps the list from calling a disposed property;
            // base disposal runs afterwards whatever the flag is.
            if (disposing) ObservableList.CollectionChanged -= OnCollectionChanged;
            base.Dispose(disposing);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnItemsPropertyChanged();
        }

        #endregion
    }
}
