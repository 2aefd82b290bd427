/*
 * Fluent builder for NumericProperty, in the manner of ChoicePropertyBuilder. Besides the shared
 * settings it takes the display unit, fixed or from an observable source, an optional unit
 * converter and, per display unit, the increments, default increment and decimal digits. At build
 * the display unit must have unit parameters; they give a PredefinedStrategy that has to be
 * compatible with the source's resolution. The built property switches to the parameters of its
 * new unit whenever its display unit changes. The creation details are logged through LogHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using BaseUtil.Net.Id;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Unit.Builder;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    /// <summary>
    /// Works by composition rather than by inheriting a value builder. Diagnostics, shared property
    /// settings, logging and increments each live in a helper object, and the properties below
    /// forward to them.
    /// </summary>
    public class NumericPropertyBuilder<T> where T : IComparable
    {
        #region Fields

        private readonly DiagnosticBuilder _diagnosticBuilder;
        private readonly BasePropertyBuilder _basePropertyBuilder;
        private readonly LogHandlerBuilder _logHandlerBuilder;
        private readonly IncrementerBuilder<T> _incrementerBuilder;
        /// <summary>
        /// Keyed by display unit. BuildResult needs an entry for the starting unit, and the built
        /// property's unit-change handler reads a copy of this map.
        /// </summary>
        private readonly Dictionary<UnitType, UnitParameters> _unitParameters = new Dictionary<UnitType, UnitParameters>();
        private IBoundedValue<T> _sourceValue;
        /// <summary>
        /// Only one of _unit and _observableUnit is set at a time, because each SetUnit overload
        /// clears the other. When both are null, BuildResult falls back to the source's unit.
        /// </summary>
        private UnitType? _unit;
        private IObservableValue<UnitType> _observableUnit;
        /// <summary>
        /// Optional. When null, BuildResult makes a UnitConverter from the starting display unit
        /// and the source's unit.
        /// </summary>
        private IUnitConverter<T> _unitConverter;

        #endregion

        #region Properties

        public Action<string> LogHandler { get { return _logHandlerBuilder.LogHandler; } set { _logHandlerBuilder.LogHandler = value; } }
        /// <summary>
        /// The same lock goes to the built property and to every PredefinedStrategy made here,
        /// including those made later on unit changes.
        /// </summary>
        public INotificationLock NotificationLock { get; set; }
        public IIdGenerator<int> IdGenerator { get { return _diagnosticBuilder.IdGenerator; } set { _diagnosticBuilder.IdGenerator = value; } }
        public string OwnerName { get { return _diagnosticBuilder.OwnerName; } set { _diagnosticBuilder.OwnerName = value; } }
        public IDiagnosticHook DiagnosticHook { get { return _diagnosticBuilder.DiagnosticHook; } set { _diagnosticBuilder.DiagnosticHook = value; } }
        public ILogger Logger { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// CallerMemberName makes the default owner name the name of the member that constructs the
        /// builder, unless the caller passes one.
        /// </summary>
        public NumericPropertyBuilder([CallerMemberName] string ownerName = null)
        {
            _diagnosticBuilder = new DiagnosticBuilder() { OwnerName = ownerName };
            _basePropertyBuilder = new BasePropertyBuilder();
            _logHandlerBuilder = new LogHandlerBuilder(typeof(NumericPropertyBuilder<T>));
            _incrementerBuilder = new IncrementerBuilder<T>();
        }

        #endregion

        #region Functions

        /// <summary>
        /// Clears the base settings, the source, the units, the converter and the unit parameters;
        /// diagnostic settings, lock and logger stay.
        /// </summary>
        public NumericPropertyBuilder<T> Reset()
        {
            _basePropertyBuilder.Reset();
            _incrementerBuilder.Reset();
            _unitParameters.Clear();
            _sourceValue = null;
            _unit = null;
            _observableUnit = null;
            _unitConverter = null;
            return this;
        }

        public NumericPropertyBuilder<T> SetSourceValue(IBoundedValue<T> value)
        {
            _sourceValue = value ?? throw new ArgumentNullException($"Value : {nameof(value)}  has to be non null.");
            return this;
        }

        public NumericPropertyBuilder<T> SetReadonly(bool readOnly)
        {
            _basePropertyBuilder.IsReadOnly = readOnly;
            return this;
        }

        public NumericPropertyBuilder<T> SetColor(Color color)
        {
            _basePropertyBuilder.Color = color;
            return this;
        }

        public NumericPropertyBuilder<T> SetSourceOwnership(bool sourceOwnership)
        {
            _basePropertyBuilder.SourceOwnership = sourceOwnership;
            return this;
        }

        public NumericPropertyBuilder<T> SetUnit(UnitType displayUnit)
        {
            _unit = displayUnit;
            _observableUnit = null;
            return this;
        }

        public NumericPropertyBuilder<T> SetUnit(IObservableValue<UnitType> observableDisplayUnit)
        {
            _observableUnit = observableDisplayUnit ?? throw new ArgumentNullException(nameof(observableDisplayUnit));
            _unit = null;
            return this;
        }

        public NumericPropertyBuilder<T> SetUnitConverter(IUnitConverter<T> unitTypeConverter)
        {
            _unitConverter = unitTypeConverter ?? throw new ArgumentNullException(nameof(unitTypeConverter));
            return this;
        }

        /// <summary>
        /// A later call for the same unit replaces its parameters.
        /// </summary>
        public NumericPropertyBuilder<T> AddUnitParameters(UnitType targetUnit, IEnumerable<T> increments, T defaultIncrement, int decimalDigits)
        {
            // ToList copies the sequence, so later changes to the caller's collection do not reach
            // the builder. A null sequence makes ToList throw ArgumentNullException.
            _unitParameters[targetUnit] = new UnitParameters(increments.ToList(), defaultIncrement, decimalDigits);
            return this;
        }

        public NumericProperty<T> BuildResult(string debugName = null)
        {
            // Only this call takes an id from the generator. The overload below reuses that id, so
            // one build consumes one id.
            var debugInformation = _diagnosticBuilder.Build(debugName);
            return BuildResult(debugInformation.UniqueID, debugInformation.DebugName);
        }

        /// <summary>
        /// Throws NotSupportedException when no source was set, when the display unit has no unit
        /// parameters, or when its increments do not fit the source's resolution.
        /// </summary>
        public NumericProperty<T> BuildResult(int uniqueId, string debugName = null)
        {
            // The given id is used as is and the generator is not touched.
            var debugInformation = _diagnosticBuilder.Build(uniqueId, debugName);
            if (_sourceValue == null) throw new NotSupportedException($"Value :  {nameof(_sourceValue)}  has to be non null.");
            // The observable unit's current value comes first, then the fixed unit, then the
            // source's own unit. With neither SetUnit called, the source's unit must have
            // parameters.
            var unit = _observableUnit?.Value ?? _unit ?? _sourceValue.Unit;
            if (!_unitParameters.TryGetValue(unit, out var parameters))
                throw new NotSupportedException($"No unit parameters were added for the unit {unit}.");

            var converter = _unitConverter ?? new UnitConverter<T>(unit, _sourceValue.Unit);
            // These settings stay on the incrementer builder, so each build overwrites what the
            // previous build left there.
            _incrementerBuilder.SetIncrementerStrategy(new PredefinedStrategy<T>(parameters.Increments, NotificationLock));
            _incrementerBuilder.SetUnitConverter(converter);
            // Checked before logging and construction, so a failing build logs nothing and creates
            // no property.
            if (!_incrementerBuilder.IsResolutionCompatibleWithIncrementList(unit, _sourceValue))
                throw new NotSupportedException($"The increments of the unit {unit} are not compatible with the resolution {_sourceValue.Resolution}.");
            // With no LogHandler set, the text is built and then dropped.
            _logHandlerBuilder.Log(BuildCreationDetails(debugInformation, unit));

            var incrementer = _incrementerBuilder.BuildAccessor();
            var callback = _basePropertyBuilder.ValueChangedCallback;
            // With an observable unit the property gets the unit source itself. Otherwise it gets
            // the unit resolved above.
            var property = _observableUnit != null
                ? new NumericProperty<T>(_sourceValue, incrementer, _observableUnit, NotificationLock, converter, OwnerName, null, callback)
                : new NumericProperty<T>(_sourceValue, incrementer, unit, NotificationLock, converter, OwnerName, null, callback);
            property.Color = _basePropertyBuilder.Color;
            property.IsReadOnly = _basePropertyBuilder.IsReadOnly;
            property.DebugInformation = debugInformation;
            property.IsSourceOwner = _basePropertyBuilder.SourceOwnership;
            // Falls back to NoLogger.Instance() so the property is never given a null logger.
            property.Logger = Logger ?? NoLogger.Instance();
            property.DecimalDigits = parameters.DecimalDigits;
            // The starting unit's default increment. Later units get theirs through the handler
            // below.
            property.Increment = parameters.DefaultIncrement;

            // Copied so that AddUnitParameters or Reset called on the builder after this build
            // cannot change how this property reacts to unit changes.
            var unitParameters = new Dictionary<UnitType, UnitParameters>(_unitParameters);
            // Captured now, so setting NotificationLock on the builder later does not affect the
            // strategies this handler makes.
            var notificationLock = NotificationLock;
            property.NumericPropertyUnitChanged += (sender, e) =>
            {
                // A unit with no parameters is ignored, and the property keeps its previous
                // increments and decimal digits.
                if (!unitParameters.TryGetValue(property.Unit, out var newParameters)) return;
                // A new strategy is made for each unit change from the new unit's increments.
                property.SwapIncrements(new PredefinedStrategy<T>(newParameters.Increments, notificationLock), newParameters.DefaultIncrement, true);
                property.DecimalDigits = newParameters.DecimalDigits;
            };
            return property;
        }

        private string BuildCreationDetails(DebugInformation debugInformation, UnitType unit)
        {
            var stringBuilder = new StringBuilder();
            // Type.Name of the generic class includes its arity, so the first line reads
            // "[NumericPropertyBuilder`1.BuildResult]".
            stringBuilder.AppendLine(_logHandlerBuilder.GetLogPrefix(nameof(BuildResult)));
            DiagnosticBuilder.AppendCreationalDetails(stringBuilder, debugInformation);
            _basePropertyBuilder.AppendCreationDetails(stringBuilder);
            // The source value is written through its ToString.
            stringBuilder.AppendLine($"Value is :  \"{_sourceValue}\"");
            stringBuilder.AppendLine($"Unit is :  \"{unit}\"");
            stringBuilder.AppendLine($"NotificationLock : \"{NotificationLock}\"");
            _incrementerBuilder.AppendCreationalDetails(stringBuilder);
            return stringBuilder.ToString();
        }

        #endregion

        #region UnitParameters

        /// <summary>
        /// The increments, default increment and decimal digits of one display unit.
        /// </summary>
        private class UnitParameters
        {
            /// <summary>
            /// Holds the list copied in AddUnitParameters. The class only exposes getters and is
            /// private to the builder.
            /// </summary>
            public List<T> Increments { get; }
            public T DefaultIncrement { get; }
            public int DecimalDigits { get; }

            public UnitParameters(List<T> increments, T defaultIncrement, int decimalDigits)
            {
                Increments = increments;
                DefaultIncrement = defaultIncrement;
                DecimalDigits = decimalDigits;
            }
        }

        #endregion
    }
}
