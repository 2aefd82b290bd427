/*
 * Jobs 1 and 2: ObservableValue notifications, read-only writes and delegated constructors; the
 * notification lock holding events back until the outermost scope ends.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Xunit;

namespace BaseUtil.Net.Value.Presentation.Tests
{
    /// <summary>
    /// Checks ObservableValue notifications, its read-only flag, construction over delegates, and
    /// the notification lock. A value raises PropertyChanged for Value and then ValueChanged, and
    /// only when the stored value actually changes. Locked scopes on a NotificationLock, including
    /// a child lock under a parent, hold events back until the outermost open scope ends and only
    /// then let them out.
    /// </summary>
    public class ObservableValueTests
    {
        [Fact]
        public void SettingValueRaisesPropertyChangedBeforeValueChangedAndKeepsUnit()
        {
            // The value and its read-only flag each live in their own accessor; the unit and debug
            // information are carried along unchanged.
            var value = new ObservableValue<int>(new LocalValueAccessor<int>(1), new LocalValueAccessor<bool>(false), UnitType.Meter, new DebugInformation(1, "Test"));
            var events = new List<string>();
            value.PropertyChanged += (s, e) => events.Add(e.PropertyName);
            value.ValueChanged += (s, e) => events.Add("ValueChanged");

            value.Value = 5;
            // Writing the same value again raises nothing, so only one pair of events is recorded.
            value.Value = 5;

            Assert.Equal(new[] { "Value", "ValueChanged" }, events);
            Assert.Equal(5, value.Value);
            Assert.Equal(UnitType.Meter, value.Unit);
        }

        [Fact]
        public void ReadOnlyValueRefusesValueSetterButNotSetValue()
        {
            // With readOnly set, only the Value setter is blocked.
            var value = new ObservableValue<int>(1, readOnly: true);

            Assert.Throws<InvalidOperationException>(() => value.Value = 2);
            value.SetValue(3);
            Assert.Equal(3, value.Value);
        }

        [Fact]
        public void ObsoleteDelegatedConstructorReadsAndWritesThroughDelegates()
        {
            var store = 4;
            // The value is read and written through the two delegates each time, so nothing is
            // cached.
            var value = new ObservableValue<int>(() => store, v => store = v);

            value.Value = 9;

            Assert.Equal(9, store);
            // Changing the captured variable directly shows up on the next read.
            store = 11;
            Assert.Equal(11, value.Value);
        }

        [Fact]
        public void DelegatedValueWithoutSetterThrows()
        {
            // With a null setter the accessor can be read but any write throws.
            var readOnlyFlag = new DelegatedValueAccessor<bool>(() => false, null);
            Assert.Throws<NotSupportedException>(() => readOnlyFlag.Value = true);
        }

        [Fact]
        public void LockedScopeHoldsNotificationsUntilOutermostScopeEnds()
        {
            var notificationLock = new NotificationLock(null);
            // Passing the lock ties this value's notifications to its locked scopes.
            var value = new ObservableValue<int>(new LocalValueAccessor<int>(0), new LocalValueAccessor<bool>(false), UnitType.None, new DebugInformation(1, "Test"), notificationLock);
            var events = new List<string>();
            value.PropertyChanged += (s, e) => events.Add(e.PropertyName);
            value.ValueChanged += (s, e) => events.Add("ValueChanged");

            using (notificationLock.GetLockedScope())
            {
                using (notificationLock.GetLockedScope())
                {
                    value.Value = 1;
                    // Two writes inside the locked scopes end in a single Value and ValueChanged
                    // pair once released, not two.
                    value.Value = 2;
                }
                // Closing the inner scope releases nothing while the outer one is still open.
                Assert.Empty(events);
            }

            Assert.Equal(new[] { "Value", "ValueChanged" }, events);
            value.Value = 3;
            // Outside any scope events are raised at once: two more give four.
            Assert.Equal(4, events.Count);
        }

        [Fact]
        public void ChildLockReleasesIntoOpenParentScope()
        {
            var parent = new NotificationLock(null);
            // The child lock passes held events up to its parent rather than raising them itself.
            var child = new NotificationLock(parent);
            var raised = 0;
            var handler = new LockableEventHandler(this, child);
            handler.LockableEvent += (s, e) => raised++;

            using (parent.GetLockedScope())
            {
                // The event raised in the child scope moves to the parent when the child scope
                // ends, and the parent still holds it.
                using (child.GetLockedScope()) handler.RaiseEvent();
                Assert.Equal(0, raised);
            }

            Assert.Equal(1, raised);
        }
    }
}
