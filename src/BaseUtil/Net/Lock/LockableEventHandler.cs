/*
 * A plain EventHandler event whose raise goes through a notification lock: with no lock, or no
 * scope open, subscribers are called at once; otherwise the raise is held and made once when the
 * outermost scope ends, to the subscribers present at that moment.
 */
using System;
using System.Collections.Generic;

namespace BaseUtil.Net.Lock
{
    public class LockableEventHandler : IDisposable
    {
        #region Fields

        private readonly object _sender;
        private readonly INotificationLock _notificationLock;

        #endregion

        #region Events

        public event EventHandler LockableEvent;

        #endregion

        #region Construction

        public LockableEventHandler(object sender, INotificationLock notificationLock)
        {
            _sender = sender;
            _notificationLock = notificationLock;
        }

        #endregion

        #region Functions

        public void RaiseEvent()
        {
            if (_notificationLock == null) Raise();
            else _notificationLock.Notify(this, Raise);
        }

        /// <summary>
        /// Null when there are no subscribers.
        /// </summary>
        public IEnumerable<Delegate> GetLockableEventInvocationList()
        {
            return LockableEvent?.GetInvocationList();
        }

        public void Dispose()
        {
            LockableEvent = null;
        }

        private void Raise()
        {
            LockableEvent?.Invoke(_sender, EventArgs.Empty);
        }

        #endregion
    }
}
