/*
 * Builds a ChoiceProperty whose choice value is created locally rather than supplied by the
 * caller. It pairs a choice value builder with a choice property builder, both taken from their
 * pools. Value-side settings, such as the initial value, available items, callbacks and read-only
 * accessors, go to the value builder. Property-side settings, such as the read-only flag and
 * colour, go to the property builder. The logging and diagnostic settings are kept here and copied
 * to both builders only when BuildResult runs. BuildResult then builds the local value and hands
 * it to the property builder as an owned source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Id;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class LocalChoicePropertyBuilder<T>
    {
        /// <summary>
        /// These properties are read only inside BuildResult, so changes made after a build affect
        /// the next build only.
        /// </summary>
        public Action<string> LogHandler { get; set; }
        public string OwnerName { get; set; }
        public IDiagnosticHook DiagnosticHook { get; set; }
        public IIdGenerator<int> IdGenerator { get; set; }
        public INotificationLock NotificationLock { get; set; }
        /// <summary>
        /// Unlike the other settings, Logger is written straight to the inner property builder
        /// instead of being copied at build time.
        /// </summary>
        public ILogger Logger { get { return _propertyBuilder.Logger; } set { _propertyBuilder.Logger = value; } }

        private readonly ChoiceValueBuilder<T> _valueBuilder;
        private readonly ChoicePropertyBuilder<T> _propertyBuilder;

        public LocalChoicePropertyBuilder([CallerMemberName] string ownerName = null)
        {
            OwnerName = ownerName;
            _valueBuilder = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<T>();
            _propertyBuilder = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<T>();
        }

        public LocalChoicePropertyBuilder<T> SetValue(T value)
        {
            _valueBuilder.SetValue(value);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetUnlimited(bool unlimited)
        {
            _valueBuilder.SetUnlimited(unlimited);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetCallback(Action<T, T> callback)
        {
            _valueBuilder.SetCallback(callback);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetValue(IValueAccessor<T> valueAccessor)
        {
            _valueBuilder.SetValue(valueAccessor);
            return this;
        }

        /// <summary>
        /// Which overload runs depends on the argument's compile-time type. An observable list
        /// passed through an IEnumerable&lt;T&gt; variable takes the local-copy overload below.
        /// </summary>
        public LocalChoicePropertyBuilder<T> SetAvailableItems(ObservableList<T> availableItems)
        {
            _valueBuilder.SetAvailableItemsExternal(availableItems);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetAvailableItems(IObservableReadOnlyList<T> availableItems)
        {
            _valueBuilder.SetAvailableItemsExternalReadOnly(availableItems);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetAvailableItems(IEnumerable<T> availableItems)
        {
            // An empty sequence is rejected before it is stored. Any() enumerates the sequence, so
            // a lazily evaluated sequence is enumerated once here and again when it is stored.
            if(!availableItems.Any()) throw new ArgumentException("Cannot create a Local Choice Property with a local empty list of available items", nameof(availableItems));
            _valueBuilder.SetAvailableItemsLocal(availableItems);
            return this;
        }

        /// <summary>
        /// Read-only state can come from two places: this flag goes to the property builder, while
        /// the accessor overload below goes to the value builder.
        /// </summary>
        public LocalChoicePropertyBuilder<T> SetReadOnly(bool isReadOnly)
        {
            _propertyBuilder.SetReadOnly(isReadOnly);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetReadOnly(IValueAccessor<bool> accessor)
        {
            _valueBuilder.SetReadOnly(accessor);
            return this;
        }

        public LocalChoicePropertyBuilder<T> SetColor(Color color)
        {
            _propertyBuilder.SetColor(color);
            return this;
        }

        /// <summary>
        /// Resets both inner builders but keeps the logging, owner, hook, id generator and lock
        /// settings held by this builder.
        /// </summary>
        public LocalChoicePropertyBuilder<T> Reset()
        {
            _valueBuilder.Reset();
            _propertyBuilder.Reset();
            return this;
        }

        /// <summary>
        /// The local value is named after the property. For example, a debug name of "Speed" gives
        /// "Speed_LocalObservableValue".
        /// </summary>
        public ChoiceProperty<T> BuildResult(string debugName = "")
        {
            TransferPropertiesToInternalBuilders();
            var localValue = _valueBuilder.BuildResult(debugName + "_LocalObservableValue");
            // Source ownership and the source stay set in the inner property builder after this
            // build, until Reset is called.
            return _propertyBuilder.SetSourceOwnership(true)
                .SetSourceValue(localValue)
                .BuildResult(debugName);
        }

        public ChoiceProperty<T> BuildResult(int uniqueId, string debugName = "")
        {
            TransferPropertiesToInternalBuilders();
            var localValue = _valueBuilder.BuildResult(debugName + "_LocalObservableValue");
            return _propertyBuilder.SetSourceOwnership(true)
                .SetSourceValue(localValue)
                .BuildResult(uniqueId, debugName);
        }

        private void TransferPropertiesToInternalBuilders()
        {
            _valueBuilder.LogHandler = LogHandler;
            _valueBuilder.OwnerName = OwnerName;
            _valueBuilder.DiagnosticHook = DiagnosticHook;
            // The value builder always gets a null id generator. Only the property builder
            // receives IdGenerator, along with the notification lock.
            _valueBuilder.IdGenerator = null;

            _propertyBuilder.LogHandler = LogHandler;
            _propertyBuilder.OwnerName = OwnerName;
            _propertyBuilder.DiagnosticHook = DiagnosticHook;
            _propertyBuilder.IdGenerator = IdGenerator;
            _propertyBuilder.NotificationLock = NotificationLock;
        }
    }

}
