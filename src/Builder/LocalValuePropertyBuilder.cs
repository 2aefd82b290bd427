/*
 * Builds a plain display property over an observable value that the property owns, with only
 * value, callback, read-only and colour settings. Setters forward to an observable value builder
 * or a value property builder taken from pools at construction. BuildResult copies the shared
 * settings into both builders, builds the value, and wires it in as the property's owned source.
 */
using System;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Id;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class LocalValuePropertyBuilder<T>
    {
        private readonly ObservableValueBuilder<T> _valueBuilder;
        private readonly ValuePropertyBuilder<T> _propertyBuilder;

        public Action<string> LogHandler { get; set; }

        public string OwnerName { get; set; }

        public IDiagnosticHook DiagnosticHook { get; set; }

        public IIdGenerator<int> IdGenerator { get; set; }

        public INotificationLock NotificationLock { get; set; }

        /// <summary>
        /// Omitting ownerName makes the compiler pass the calling member's name.
        /// </summary>
        public LocalValuePropertyBuilder([CallerMemberName] string ownerName = null)
        {
            OwnerName = ownerName;
            _valueBuilder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<T>();
            _propertyBuilder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<T>();
        }

        // LocalObservableValuePropertySetters
        public LocalValuePropertyBuilder<T> SetValue(T value)
        {
            _valueBuilder.SetValue(value);
            return this;
        }

        public LocalValuePropertyBuilder<T> SetCallback(Action<T, T> callback)
        {
            _valueBuilder.SetCallback(callback);
            return this;
        }

        public LocalValuePropertyBuilder<T> SetValue(IValueAccessor<T> accessor)
        {
            _valueBuilder.SetValue(accessor);
            return this;
        }

        /// <summary>
        /// The bool overload sets read-only on the property, while the accessor overload sets it on
        /// the underlying value.
        /// </summary>
        public LocalValuePropertyBuilder<T> SetReadOnly(bool isReadOnly)
        {
            _propertyBuilder.SetReadOnly(isReadOnly);
            return this;
        }

        public LocalValuePropertyBuilder<T> SetReadOnly(IValueAccessor<bool> accessor)
        {
            _valueBuilder.SetReadOnly(accessor);
            return this;
        }

        public LocalValuePropertyBuilder<T> SetColor(Color color)
        {
            _propertyBuilder.SetColor(color);
            return this;
        }

        /// <summary>
        /// Only the inner builders are cleared; settings held on this class survive and are
        /// reapplied at the next build.
        /// </summary>
        public LocalValuePropertyBuilder<T> Reset()
        {
            _valueBuilder.Reset();
            _propertyBuilder.Reset();
            return this;
        }

        /// <summary>
        /// debugName defaults to "", so an unnamed build names the value "_LocalObservableValue". A
        /// name such as "Mode" gives "Mode_LocalObservableValue" for the value and "Mode" for the
        /// property.
        /// </summary>
        public ValueProperty<T> BuildResult(string debugName = "")
        {
            TransferPropertiesToInternalBuilders();
            var localValue = _valueBuilder.BuildResult(debugName + "_LocalObservableValue");
            return _propertyBuilder
                .SetSourceOwnership(true)
                .SetSourceValue(localValue)
                .BuildResult(debugName);
        }

        /// <summary>
        /// uniqueId reaches only the property builder.
        /// </summary>
        public ValueProperty<T> BuildResult(int uniqueId, string debugName = "")
        {
            TransferPropertiesToInternalBuilders();
            var localValue = _valueBuilder.BuildResult(debugName + "_LocalObservableValue");
            return _propertyBuilder
                .SetSourceOwnership(true)
                .SetSourceValue(localValue)
                .BuildResult(uniqueId, debugName);
        }

        /// <summary>
        /// The value builder always gets a null id generator and no notification lock; both go to
        /// the property builder only.
        /// </summary>
        private void TransferPropertiesToInternalBuilders()
        {
            _valueBuilder.LogHandler = LogHandler;
            _valueBuilder.OwnerName = OwnerName;
            _valueBuilder.DiagnosticHook = DiagnosticHook;
            _valueBuilder.IdGenerator = null;
            
            _propertyBuilder.LogHandler = LogHandler;
            _propertyBuilder.OwnerName = OwnerName;
            _propertyBuilder.DiagnosticHook = DiagnosticHook;
            _propertyBuilder.IdGenerator = IdGenerator;
            _propertyBuilder.NotificationLock = NotificationLock;
        }
    }
}
