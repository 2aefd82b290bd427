/*
 * Counts the open scopes of a notification lock and keeps the notifications raised meanwhile, in
 * the order first raised and once per key. When the last scope closes they are handed to the
 * parent lock, which holds them again if one of its own scopes is open, or raised at once.
 */
using System;
using System.Collections.Generic;

namespace BaseUtil.Net.Lock
{
    public class NotificationLock : INotificationLock, IDisposable
    {
        #region Fields

        private readonly INotificationLock _parent;
        private readonly List<KeyValuePair<object, Action>> _pending = new List<KeyValuePair<object, Action>>();
        private readonly HashSet<object> _pendingKeys = new HashSet<object>();
        private int _openScopes;

        #endregion

        #region Construction

        /// <summary>
        /// The parent may be null; then released notifications are raised at once.
        /// </summary>
        public NotificationLock(INotificationLock parent)
        {
            _parent = parent;
        }

        #endregion

        #region INotificationLock

        public IDisposable GetLockedScope()
        {
            _openScopes++;
            return new Scope(this);
        }

        public void Notify(object key, Action raise)
        {
            if (_openScopes > 0)
            {
                // The first raise keeps its place; later raises of the same key are dropped.
                if (_pendingKeys.Add(key)) _pending.Add(new KeyValuePair<object, Action>(key, raise));
                return;
            }
            if (_parent != null) _parent.Notify(key, raise);
            else raise();
        }

        #endregion

        #region Functions

        public void Dispose()
        {
            _pending.Clear();
            _pendingKeys.Clear();
        }

        private void Release()
        {
            if (--_openScopes > 0) return;
            var pending = _pending.ToArray();
            Dispose();
            foreach (var notification in pending)
            {
                Notify(notification.Key, notification.Value);
            }
        }

        #endregion

        #region Scope

        /// <summary>
        /// Closes its scope once, however often it is disposed.
        /// </summary>
        private class Scope : IDisposable
        {
            private NotificationLock _owner;

            public Scope(NotificationLock owner)
            {
                _owner = owner;
            }

            public void Dispose()
            {
                _owner?.Release();
                _owner = null;
            }
        }

        #endregion
    }
}
