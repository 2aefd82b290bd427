/*
 * Fluent builder of BoundedValue: the observable value settings plus a boundary (required), a
 * resolution (none by default) and the unit the value is stored in.
 */
using System;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Builder
{
    public class BoundedValueBuilder<T> : ObservableValueBuilder<T> where T : IComparable
    {
        #region Fields

        /// <summary>
        /// Required by BuildResult; whichever boundary setter ran last wins, as all three write
        /// this field.
        /// </summary>
        private Boundary<T> _boundary;
        /// <summary>
        /// Null until set; BuildResult then uses an unlimited resolution.
        /// </summary>
        private Resolution<T> _resolution;
        /// <summary>
        /// Defaults to None, the enum's first member, until SetUnitType or Reset.
        /// </summary>
        private UnitType _unitType;

        #endregion

        #region Functions

        public BoundedValueBuilder<T> SetValue(Func<T> valueGetter, Action<T> valueSetter)
        {
            // The pair is wrapped in an accessor, so the built value reads and writes through the
            // caller's delegates.
            SetValue(new DelegatedValueAccessor<T>(valueGetter, valueSetter));
            return this;
        }

        public BoundedValueBuilder<T> SetFixedResolution(T resolution)
        {
            // The given resolution is put in a local accessor and wrapped in a fixed resolution
            // strategy.
            _resolution = new FixedResolutionDelegated<T>(new LocalValueAccessor<T>(resolution));
            return this;
        }

        public BoundedValueBuilder<T> SetResolutionStrategy(Resolution<T> resolutionStrategy)
        {
            _resolution = resolutionStrategy ?? throw new ArgumentNullException(nameof(resolutionStrategy));
            return this;
        }

        public BoundedValueBuilder<T> SetFullBoundary(T minimum, T maximum)
        {
            // The factory's boundary holds its own two limits, which can later be changed through
            // Minimum and Maximum.
            _boundary = BoundaryFactory<T>.CreateAutomatic(minimum, maximum);
            return this;
        }

        public BoundedValueBuilder<T> SetDelegatedBoundary(Func<T> minimumGetter, Func<T> maximumGetter)
        {
            _boundary = new FullBoundaryDelegated<T>(minimumGetter, maximumGetter);
            return this;
        }

        public BoundedValueBuilder<T> SetBoundaryStrategy(Boundary<T> boundaryStrategy)
        {
            _boundary = boundaryStrategy ?? throw new ArgumentNullException(nameof(boundaryStrategy));
            return this;
        }

        public BoundedValueBuilder<T> SetUnitType(UnitType unitType)
        {
            _unitType = unitType;
            return this;
        }

        public override void Reset()
        {
            // Base settings are cleared first; then this builder's fields return to a new
            // builder's null, null and None.
            base.Reset();
            _boundary = null;
            _resolution = null;
            _unitType = UnitType.None;
        }

        /// <summary>
        /// Throws NotSupportedException when no boundary was set.
        /// </summary>
        public new BoundedValue<T> BuildResult(string debugName = null)
        {
            // This is checked first, so nothing is built when the boundary is missing.
            if (_boundary == null) throw new NotSupportedException("A boundary has to be set to build a bounded value.");
            // Without a value accessor the built value starts from InitialValue in a local
            // accessor; 'new' hides the base BuildResult, so this version runs only when called
            // through this builder's type.
            var value = new BoundedValue<T>(_boundary, _resolution ?? new UnlimitedResolution<T>(),
                ValueAccessor ?? new LocalValueAccessor<T>(InitialValue), BuildReadOnlyAccessor(), _unitType, DiagnosticBuilder.Build(debugName));
            return Complete(value);
        }

        #endregion
    }
}
