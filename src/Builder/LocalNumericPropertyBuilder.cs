/*
 * Assembles a numeric display property together with the bounded value it shows. Each setter
 * forwards its argument to one of two inner builders taken from pools at construction. Value-side
 * settings (initial value or accessor, change callback, resolution, limits, source unit, read-only
 * accessor) go to the bounded value builder. Display-side settings (fixed read-only flag, display
 * unit, unit parameters, colour, converter) go to the property builder. Nothing is built until
 * BuildResult, which copies the shared settings into both builders, builds the value, and hands it
 * to the property builder as its owned source.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Id;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class LocalNumericPropertyBuilder<T> where T : IComparable
    {
        private readonly BoundedValueBuilder<T> _valueBuilder;
        private readonly NumericPropertyBuilder<T> _propertyBuilder;

        /// <summary>
        /// Held here and copied into both inner builders only when BuildResult runs, so a change
        /// made after a build affects only the next build.
        /// </summary>
        public Action<string> LogHandler { get; set; }

        public string OwnerName { get; set; }

        public IDiagnosticHook DiagnosticHook { get; set; }

        /// <summary>
        /// Given only to the property builder at build time; the inner value builder always gets
        /// null.
        /// </summary>
        public IIdGenerator<int> IdGenerator { get; set; }

        /// <summary>
        /// Passed only to the property builder at build time.
        /// </summary>
        public INotificationLock NotificationLock { get; set; }

        public ILogger Logger
        {
            // Unlike the other shared settings, the logger is read from and written to the
            // property builder immediately rather than copied at build time, and the value builder
            // never receives it.
            get => _propertyBuilder.Logger;
            set => _propertyBuilder.Logger = value;
        }

        /// <summary>
        /// When no name is passed, the compiler supplies the calling member's name, so a builder
        /// created inside a method Init gets OwnerName "Init".
        /// </summary>
        public LocalNumericPropertyBuilder([CallerMemberName] string ownerName = null)
        {
            OwnerName = ownerName;
            _valueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<T>();
            _propertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<T>();
        }

        // LocalObservableValuePropertySetters
        public LocalNumericPropertyBuilder<T> SetValue(T value)
        {
            _valueBuilder.SetValue(value);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetValue(IValueAccessor<T> accessor)
        {
            _valueBuilder.SetValue(accessor);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetValue(Func<T> valueGetter, Action<T> valueSetter)
        {
            _valueBuilder.SetValue(valueGetter, valueSetter);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetCallback(Action<T, T> callback)
        {
            _valueBuilder.SetCallback(callback);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetResolution(T resolution)
        {
            _valueBuilder.SetFixedResolution(resolution);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetResolution(Resolution<T> resolutionStrategy)
        {
            _valueBuilder.SetResolutionStrategy(resolutionStrategy);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetBoundary(T minimum, T maximum)
        {
            _valueBuilder.SetFullBoundary(minimum, maximum);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetBoundary(Func<T> minimumGetter, Func<T> maximumGetter)
        {
            _valueBuilder.SetDelegatedBoundary(minimumGetter, maximumGetter);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetBoundary(Boundary<T> boundaryStrategy)
        {
            _valueBuilder.SetBoundaryStrategy(boundaryStrategy);
            return this;
        }

        /// <summary>
        /// The fixed flag is set on the display property, whereas the accessor overload below sets
        /// read-only on the underlying value.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetReadOnly(bool isReadOnly)
        {
            _propertyBuilder.SetReadonly(isReadOnly);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetReadOnly(IValueAccessor<bool> accessor)
        {
            _valueBuilder.SetReadOnly(accessor);
            return this;
        }

        /// <summary>
        /// The source unit describes the stored value and goes to the value builder; the display
        /// unit goes only to the property builder.
        /// </summary>
        public LocalNumericPropertyBuilder<T> SetUnit(UnitType sourceUnit, UnitType displayUnit)
        {
            _valueBuilder.SetUnitType(sourceUnit);
            _propertyBuilder.SetUnit(displayUnit);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetUnit(UnitType sourceUnit,
            IObservableValue<UnitType> observableDisplayUnit)
        {
            _valueBuilder.SetUnitType(sourceUnit);
            _propertyBuilder.SetUnit(observableDisplayUnit);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetUnit(UnitType sourceAndDisplayUnit)
        {
            _valueBuilder.SetUnitType(sourceAndDisplayUnit);
            _propertyBuilder.SetUnit(sourceAndDisplayUnit);
            return this;
        }

        public LocalNumericPropertyBuilder<T> AddUnitParameters(UnitType targetUnit, IEnumerable<T> increments,
            T defaultIncrement, int decimalDigits)
        {
            _propertyBuilder.AddUnitParameters(targetUnit, increments, defaultIncrement, decimalDigits);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetColor(Color color)
        {
            _propertyBuilder.SetColor(color);
            return this;
        }

        public LocalNumericPropertyBuilder<T> SetUnitConverter(IUnitConverter<T> unitTypeConverter)
        {
            // Null is rejected here, before it reaches the property builder.
            if (unitTypeConverter == null)
                throw new ArgumentNullException($"The unitTypeConverter {nameof(unitTypeConverter)} has to be non null.");
            _propertyBuilder.SetUnitConverter(unitTypeConverter);
            return this;
        }

        /// <summary>
        /// Clears both inner builders but leaves this wrapper's log handler, owner name, hook, id
        /// generator and lock untouched, so they are transferred again on the next build.
        /// </summary>
        public LocalNumericPropertyBuilder<T> Reset()
        {
            _valueBuilder.Reset();
            _propertyBuilder.Reset();
            return this;
        }

        /// <summary>
        /// Shared settings are copied first so the value builder has them when it builds. The value
        /// is named with the debug name plus "_LocalObservableValue", so "Gain" gives
        /// "Gain_LocalObservableValue" and null gives "_LocalObservableValue". The property is
        /// built with ownership of that value and keeps debugName itself.
        /// </summary>
        public NumericProperty<T> BuildResult(string debugName = null)
        {
            TransferPropertiesToInternalBuilders();
            var localValue = _valueBuilder.BuildResult(debugName + "_LocalObservableValue");
            return _propertyBuilder
                .SetSourceOwnership(true)
                .SetSourceValue(localValue)
                .BuildResult(debugName);
        }

        /// <summary>
        /// Same sequence, with uniqueId passed only to the property's build; the value is built
        /// without an explicit id.
        /// </summary>
        public NumericProperty<T> BuildResult(int uniqueId, string debugName = null)
        {
            TransferPropertiesToInternalBuilders();
            var localValue = _valueBuilder.BuildResult(debugName + "_LocalObservableValue");
            return _propertyBuilder
                .SetSourceOwnership(true)
                .SetSourceValue(localValue)
                .BuildResult(uniqueId, debugName);
        }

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
