/*
 * Raises PropertyChanged for a sender through a notification lock: with no lock, or no scope open,
 * subscribers are called at once; otherwise each property name is held and raised once when the
 * outermost scope ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BaseUtil.Net.Lock
{
    public class PropertyChangedLockable
    {
        #region Fields

        private readonly object _sender;

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Properties

        public INotificationLock NotificationLock { get; }

        #endregion

        #region Construction

        public PropertyChangedLockable(object sender, INotificationLock notificationLock)
        {
            _sender = sender;
            NotificationLock = notificationLock;
        }

        #endregion

        #region Functions

        public void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        public void RaisePropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            if (NotificationLock == null)
            {
                PropertyChanged?.Invoke(_sender, eventArgs);
                return;
            }
            NotificationLock.Notify(Tuple.Create(this, eventArgs.PropertyName), () => PropertyChanged?.Invoke(_sender, eventArgs));
        }

        /// <summary>
        /// Null when there are no subscribers.
        /// </summary>
        public IEnumerable<Delegate> GetPropertyChangedInvocationList()
        {
            return PropertyChanged?.GetInvocationList();
        }

        #endregion
    }
}
