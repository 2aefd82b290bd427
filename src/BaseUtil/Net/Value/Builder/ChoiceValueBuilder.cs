/*
 * Fluent builder of ChoiceValue: the observable value settings plus the available items (required;
 * an outside list or a local copy) and whether values outside them are allowed. Without a value,
 * the first item is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Builder
{
    public class ChoiceValueBuilder<T> : ObservableValueBuilder<T>
    {
        #region Fields

        private IObservableReadOnlyList<T> _availableItems;
        private bool _unlimited;

        #endregion

        #region Functions

        public ChoiceValueBuilder<T> SetUnlimited(bool unlimited)
        {
            _unlimited = unlimited;
            return this;
        }

        public ChoiceValueBuilder<T> SetAvailableItemsExternal(ObservableList<T> availableItems)
        {
            return SetAvailableItemsExternalReadOnly(availableItems);
        }

        public ChoiceValueBuilder<T> SetAvailableItemsExternalReadOnly(IObservableReadOnlyList<T> availableItems)
        {
            _availableItems = availableItems ?? throw new ArgumentNullException(nameof(availableItems));
            return this;
        }

        /// <summary>
        /// Copies the items into a list of the built value's own.
        /// </summary>
        public ChoiceValueBuilder<T> SetAvailableItemsLocal(IEnumerable<T> availableItems)
        {
            _availableItems = new LocalObservableList<T>(availableItems);
            return this;
        }

        public override void Reset()
        {
            base.Reset();
            _availableItems = null;
            _unlimited = false;
        }

        /// <summary>
        /// Throws NotSupportedException when no available items were set.
        /// </summary>
        public new ChoiceValue<T> BuildResult(string debugName = null)
        {
            if (_availableItems == null) throw new NotSupportedException("Available items have to be set to build a choice value.");
            var initialValue = IsValueSet ? InitialValue : _availableItems.FirstOrDefault();
            var value = new ChoiceValue<T>(ValueAccessor ?? new LocalValueAccessor<T>(initialValue), _availableItems, BuildReadOnlyAccessor(),
                UnitType.None, DiagnosticBuilder.Build(debugName), _unlimited);
            return Complete(value);
        }

        #endregion
    }
}
