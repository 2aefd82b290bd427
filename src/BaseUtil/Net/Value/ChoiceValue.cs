/*
 * An observable value that must be one of its available items. Writing another value throws
 * ArgumentException unless the choice is unlimited; null always passes. The Select methods move
 * to a neighbour or an end of the list and stop at the ends. When the items change and the current
 * value is no longer among them, the first item (or default) is selected.
 */
using System;
using System.Collections.Specialized;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// Value, SetValue, the Select methods and the reaction to list changes all pass through
    /// EnsureAvailable or IndexOf. These two keep the allowed-value rule in one place.
    /// </summary>
    public class ChoiceValue<T> : ObservableValue<T>, IChoiceValue<T>
    {
        #region Fields

        private readonly bool _unlimited;

        #endregion

        #region Properties

        public IObservableReadOnlyList<T> AvailableValues { get; }

        public bool IsEmpty => AvailableValues.Count == 0;

        public override T Value
        {
            get { return base.Value; }
            set
            {
                // Checked before the base setter runs, so a rejected value throws before anything
                // is stored.
                EnsureAvailable(value);
                base.Value = value;
            }
        }

        #endregion

        #region Construction

        public ChoiceValue(IValueAccessor<T> valueAccessor, IObservableReadOnlyList<T> availableValues, IValueAccessor<bool> readOnlyAccessor,
            UnitType unitType, DebugInformation debugInformation, bool unlimited, INotificationLock notificationLock = null)
            : base(valueAccessor, readOnlyAccessor, unitType, debugInformation, notificationLock)
        {
            AvailableValues = availableValues ?? throw new ArgumentNullException(nameof(availableValues));
            _unlimited = unlimited;
            // Dispose(true) unsubscribes. A list passed in from outside can outlive this value,
            // and until then it holds a reference to this handler.
            AvailableValues.CollectionChanged += OnAvailableValuesChanged;
        }

        #endregion

        #region Functions

        public override void SetValue(T value)
        {
            EnsureAvailable(value);
            base.SetValue(value);
        }

        public void SelectNext()
        {
            // IndexOf gives -1 when the current value is not listed, so this selects index 0. At
            // the last item, Min keeps the index there; with 3 items and the value at 2, Min(3, 2)
            // stays at 2. On an empty list the index is -1, but Select returns first.
            Select(System.Math.Min(IndexOf(Value) + 1, AvailableValues.Count - 1));
        }

        public void SelectPrevious()
        {
            // A value not found gives Max(-2, 0) = 0, so the first item is selected.
            Select(System.Math.Max(IndexOf(Value) - 1, 0));
        }

        public void SelectFirst()
        {
            Select(0);
        }

        public void SelectLast()
        {
            // On an empty list this passes -1, which Select never uses because of its emptiness
            // check.
            Select(AvailableValues.Count - 1);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) AvailableValues.CollectionChanged -= OnAvailableValuesChanged;
            base.Dispose(disposing);
        }

        private void Select(int index)
        {
            if (IsEmpty) return;
            // Goes through the Value setter, so EnsureAvailable runs on the listed item too.
            Value = AvailableValues[index];
        }

        private int IndexOf(T value)
        {
            for (var i = 0; i < AvailableValues.Count; i++)
            {
                // Returns the first match, so with duplicate items the earlier index wins.
                if (DefaultGenericValueComparer<T>.AreEquals(AvailableValues[i], value)) return i;
            }
            return -1;
        }

        private void EnsureAvailable(T value)
        {
            // For a non-nullable value type T the null test never holds, so such values pass only
            // through the unlimited flag or a match in the list.
            if (_unlimited || value == null || IndexOf(value) >= 0) return;
            throw new ArgumentException($"The value {value} is not one of the available values of {DebugInformation?.FullName}.");
        }

        private void OnAvailableValuesChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_unlimited || IndexOf(Value) >= 0) return;
            // Uses SetValue, so the replacement goes through the same availability check as any
            // other write.
            SetValue(IsEmpty ? default(T) : AvailableValues[0]);
        }

        #endregion
    }
}
