/*
 * A lock that holds change notifications back while one of its scopes is open. A notifier hands
 * each notification to Notify with a key; the lock raises it at once when no scope is open, or
 * keeps it, once per key, until the outermost scope ends.
 */
using System;

namespace BaseUtil.Net.Lock
{
    public interface INotificationLock
    {
        /// <summary>
        /// Opens a scope; notifications are held until the returned scope and every outer one are
        /// disposed.
        /// </summary>
        IDisposable GetLockedScope();

        /// <summary>
        /// Raises the notification now, or holds it when a scope is open. A key already held is not
        /// queued a second time.
        /// </summary>
        void Notify(object key, Action raise);
    }
}
