/*
 * Wraps an observable list as an Items view and raises Items whenever the base reports an item
 * change; its value is never read-only.
 */
using System.Collections.Generic;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Collections;

namespace BaseUtil.Net.Value.Presentation
{
    [System.Obsolete]
    public class ReadOnlyListProperty<T> : BaseListProperty<T>, IReadOnlyListProperty<T>
    {
        public ReadOnlyListProperty(ObservableList<T> observableList, INotificationLock notificationLock) : base(
            observableList, notificationLock)
        {
        }

        public IReadOnlyList<T> Items => ObservableList;

        protected sealed override bool IsValueReadOnly()
        {
            return false;
        }

        protected override void OnItemsPropertyChanged()
        {
            RaisePropertyChanged("Items");
        }
        
    }
}
