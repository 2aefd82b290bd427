/*
 * Exposes a bounded numeric value to the UI in a chosen display unit. Reads pass the stored value
 * through a unit converter, and writes convert back and store the result in the bounded value. The
 * unit is either a fixed UnitType or comes from an observable source whose Value changes retarget
 * the converter. The converter's source unit is kept equal to the bounded value's unit. Step sizes
 * come from an incrementer whose choice list and current choice are relayed as Increments and
 * Increment. Replacing the bounded value, converter or incrementer detaches the old handlers
 * first, attaches new ones, then re-raises the exposed properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Unit.Builder;
using BaseUtil.Net.Math;
using BaseUtil.Net.Lock;
using JetBrains.Annotations;

namespace BaseUtil.Net.Value.Presentation
{
	/// <summary>
	/// Value, Minimum and Maximum are all reported in the display unit, while the bounded value
	/// holds them in its own unit.
	/// </summary>
	public class NumericProperty <T> : PresenterProperty, INumericProperty<T>
		where T : IComparable
	{
		/// <summary>
		/// Invoked after a write only when the bounded value's stored value differs from what it
		/// held before the write.
		/// </summary>
		private readonly Action _valueChangedCallback;
		private IUnitConverter<T> _unitConverter;
		private IBoundedValue<T> _boundedValue;
		private int _decimalDigits;
        private UnitType _unitType;
		/// <summary>
		/// Null when the unit was given as a fixed UnitType; when set, the Unit setter throws and
		/// the unit follows this source instead.
		/// </summary>
		private IObservableValue<UnitType> _unitTypeSource;
		private IIncrementer<T> _incrementer;
		/// <summary>
		/// The incrementer borrowed from the property this one was copied from; it belongs to that
		/// property, so this one never disposes it.
		/// </summary>
		private readonly IIncrementer<T> _sharedIncrementer;
		/// <summary>
		/// In ChangeUnitType this fires before the converter is retargeted, so listeners already
		/// see the new Unit while conversions still use the old target.
		/// </summary>
		internal EventHandler NumericPropertyUnitChanged;
		/// <summary>
		/// Order matters: InitializeUnit needs boundedValue.Unit to build a default converter.
		/// Initialize then assigns BoundedValue through its setter, which validates it against the
		/// converter. ChangeUnitType finally applies the source's current unit and raises every
		/// property.
		/// </summary>
		public NumericProperty(IBoundedValue<T> boundedValue, IIncrementer<T> incrementer, IObservableValue<UnitType> unitTypeSource,
                                INotificationLock notificationLock,
                               IUnitConverter<T> unitConverter = null, [CallerMemberName]string callerName = null,
                                IObservableValue<bool> externalReadOnly = null,
                                Action valueChangedCallback = null)
            : base(notificationLock, callerName, externalReadOnly: externalReadOnly)
		{
			_valueChangedCallback = valueChangedCallback;
			InitializeUnit(unitTypeSource, unitConverter, boundedValue);
			Initialize(boundedValue, incrementer);
			ChangeUnitType(_unitTypeSource.Value);
		}

        /// <summary>
        /// Fixed-unit variant: no unit source is watched, the Unit setter stays usable, and no
        /// final ChangeUnitType runs, so the unit passed in is used as given.
        /// </summary>
        internal NumericProperty(IBoundedValue<T> boundedValue, IIncrementer<T> incrementer, UnitType unitTypeSource,
                                INotificationLock notificationLock,
                               IUnitConverter<T> unitConverter = null, [CallerMemberName]string callerName = null,
                                IObservableValue<bool> externalReadOnly = null,
                                Action valueChangedCallback = null)
            : base(notificationLock, callerName, externalReadOnly: externalReadOnly)
        {
            _valueChangedCallback = valueChangedCallback;
            InitializeUnit(unitTypeSource, unitConverter, boundedValue);
            Initialize(boundedValue, incrementer);
        }

		internal NumericProperty()
		{ }

        /// <summary>
        /// Reuses the other property's bounded value, converter and incrementer instances and
        /// subscribes its own handlers to them; the incrementer stays the other property's to
        /// dispose. It takes the source-driven or fixed-unit path the same way the two other
        /// constructors do.
        /// </summary>
        internal NumericProperty(NumericProperty<T> otherNumericProperty)
            : base(otherNumericProperty)
        {
            if (otherNumericProperty._unitTypeSource != null)
            {
                InitializeUnit(otherNumericProperty._unitTypeSource, otherNumericProperty._unitConverter, otherNumericProperty._boundedValue);
                Initialize(otherNumericProperty._boundedValue, otherNumericProperty._incrementer);
                ChangeUnitType(otherNumericProperty._unitTypeSource.Value);
            }
            else
            {
                InitializeUnit(otherNumericProperty._unitType, otherNumericProperty._unitConverter, otherNumericProperty._boundedValue);
                Initialize(otherNumericProperty._boundedValue, otherNumericProperty._incrementer);
            }
            _valueChangedCallback = otherNumericProperty._valueChangedCallback;
            _sharedIncrementer = otherNumericProperty._incrementer;
            // Written to the field directly, so no DecimalDigits notification is raised.
            _decimalDigits = otherNumericProperty.DecimalDigits;
        }

		public virtual T Value
		{
			get
			{
				// Converted on every read and never cached, so a converter change shows up on the
				// next get.
				return _unitConverter.Convert(_boundedValue.Value);
			}
			set
			{
				// Throws when IsReadOnly is true; SetValue is the route that skips that check.
				InternalSetValue(value);
			}
		}

		public virtual UnitType Unit
		{
			get
			{
				return _unitType;
			}
			set
			{
				// A source-driven unit can only change through that source.
				if (_unitTypeSource != null)
				{
					throw new NotSupportedException("Unit type cannot be changed for this numeric property.");
				}
				ChangeUnitType(value);
			}
		}

		/// <summary>
		/// Converted on each read like Value, so the limits follow unit changes without being
		/// stored.
		/// </summary>
		public virtual T Minimum => _unitConverter.Convert(_boundedValue.Minimum);

		public virtual T Maximum => _unitConverter.Convert(_boundedValue.Maximum);

		public virtual int DecimalDigits
		{
			get
			{
				return _decimalDigits;
			}
			set
			{
				// Zero is allowed and only negatives are rejected; SetProperty raises
				// DecimalDigits only when the number actually changes.
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("Decimal digits must be 0 or a positive number.");
				}
				SetProperty(ref _decimalDigits, value);
			}
		}

		public virtual IBoundedValue<T> BoundedValue
		{
			get
			{
				return _boundedValue;
			}
            // Assigning the same instance does nothing. A new non-null value must share the
            // converter's source unit and be convertible to the current Unit, or it throws before
            // any state changes. Null is accepted, and then only the old handlers are removed.
            set
			{
				if (_boundedValue == value)
				{
					return;
				}
				if (value != null)
				{
					ValidateUnitConversion(Unit, value.Unit, _unitConverter);
					ValidateIncrementer(value, _incrementer);
				}
				// Must run while the field still holds the old value, because the override
				// detaches from BoundedValue.
				UnregisterFromPropertyChanged();
				_boundedValue = value;
				if (value != null)
				{
					// Done with the converter's Changed handler detached, so
					// OnUnitConverterChanged does not run for this assignment.
					UpdateConverterSourceUnit(_boundedValue.Unit);
					RegisterToPropertyChanged(_boundedValue);
				}
				RaiseAll();
			}
		}

		/// <summary>
		/// Returns the incrementer's own choice object, so a change made through it raises
		/// Increment via OnIncrementsPropertyChanged.
		/// </summary>
		public virtual IChoiceProperty<T> IncrementsChoice => _incrementer.Increments;

        IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice => IncrementsChoice;

        public virtual T Increment
		{
			get
			{
				return _incrementer.Increments.Value;
			}
			set
			{
				// No notification is raised here; Increment comes back through
				// OnIncrementsPropertyChanged when the choice's Value changes.
				_incrementer.Increments.Value = value;
			}
		}

		public virtual IReadOnlyList<T> Increments
		{
			get
			{
				return _incrementer.Increments.AvailableValues;
			}
			set
			{
				// Only a PredefinedStrategy has a replaceable list; any other incrementer throws
				// NotSupportedException.
				if (!(_incrementer is PredefinedStrategy<T>))
                    throw new NotSupportedException($"Can only change pre-defined increments of {nameof(NumericProperty<T>)} created with the {nameof(PredefinedStrategy<T>)}.");
				((PredefinedStrategy<T>) _incrementer).SetIncrements(value);
			}
		}

		public virtual IUnitConverter<T> UnitConverter
		{
			get
			{
				return _unitConverter;
			}
			set
			{
                // The new converter's source unit must equal the bounded value's unit, or
                // SettingsPropertyWrongTypeException is thrown. Unit is taken from the converter's
                // target unit, the Changed handler moves from the old converter to the new one, and
                // every property is re-raised.
                if (value == null) throw new NotSupportedException("UnitConverter cannot be null");
                if (!(value.SourceUnit == _boundedValue.Unit)) throw new SettingsPropertyWrongTypeException("The unitTypeConverter.SourceUnit : " +
                                                                           $"{nameof(value.SourceUnit)}" +
                                                                           $"  has to be the same type than the following BondedValue" +
                                                                           $"  {nameof(_boundedValue)} unit type .");
				_unitType = value.TargetUnit;
				_unitConverter.Changed -= OnUnitConverterChanged;
				_unitConverter = value;
				_unitConverter.Changed += OnUnitConverterChanged;
				RaiseAll();
			}
		}

		/// <summary>
		/// When true, Dispose also disposes the bounded value if it implements IDisposable.
		/// </summary>
		public bool IsSourceOwner { get; internal set; }

        public override string ToString()
        {
            // Shows the converted display value, not the stored one.
            return $"{Value}";
        }

        public virtual void IncrementValue(int delta = 1)
		{
			// The incrementer steps from the display-unit value, so with Value 10 and delta 2 it
			// receives (10, 2). The result then goes through the read-only check and ConvertBack
			// like any other write.
			InternalSetValue(_incrementer.Increment(Value, delta));
		}

		public virtual void DecrementValue(int delta = 1)
		{
			InternalSetValue(_incrementer.Decrement(Value, delta));
		}

		/// <summary>
		/// Passes at once when boundedValue is null. Otherwise the converter's source unit must
		/// equal the bounded value's unit. Its target unit must be either the current Unit or its
		/// own source unit. Either mismatch throws SettingsPropertyWrongTypeException.
		/// </summary>
		public virtual void ValidateUnitTypeChangeCompatibility(IUnitConverter<T> unitConverter, IBoundedValue<T> boundedValue)
		{
			if (boundedValue == null) return;
            if (!(unitConverter.SourceUnit == boundedValue.Unit)) throw new SettingsPropertyWrongTypeException("The unitTypeConverter.SourceUnit : " +
                                                                            $"{nameof(unitConverter.SourceUnit)}" +
                                                                            $"  has to be the same type than the following BondedValue" +
                                                                            $"  {nameof(boundedValue)} unit type .");
            if (unitConverter.TargetUnit != _unitType && !(unitConverter.TargetUnit == unitConverter.SourceUnit))
            {
                throw new SettingsPropertyWrongTypeException("The unitTypeConverter.TargetUnit : " +
                                                             $"{nameof(unitConverter.TargetUnit)}" +
                                                             $"  has to be the same type than the unit type builder property" +
                                                             $" {_unitType} unit type .");
            }
		}

		/// <summary>
		/// Keeps the current incrementer, so UpdateIncrementer returns early and nothing is
		/// disposed.
		/// </summary>
		public virtual void Swap([NotNull]IBoundedValue<T> boundedValue, [NotNull]IUnitConverter<T> converter)
		{
			Swap(boundedValue, converter, _incrementer);
		}

		/// <summary>
		/// All checks run before any field changes, so bad arguments leave the property as it was.
		/// Unregistering must come before the assignments because it detaches from the current
		/// BoundedValue. Unit is taken from the converter's target unit, and the old incrementer is
		/// disposed unless it is the same instance or a borrowed one.
		/// </summary>
		public virtual void Swap([NotNull] IBoundedValue<T> boundedValue, [NotNull] IUnitConverter<T> converter, [NotNull] IIncrementer<T> incrementer)
		{
			ValidateSwapArguments(boundedValue, converter);
			ValidateIncrementer(boundedValue, incrementer);
			UnregisterFromPropertyChanged();
			_unitConverter.Changed -= OnUnitConverterChanged;
			_unitConverter = converter;
			_unitConverter.Changed += OnUnitConverterChanged;
			_unitType = converter.TargetUnit;
			_boundedValue = boundedValue;
			UpdateIncrementer(incrementer, true);
			RegisterToPropertyChanged(_boundedValue);
			RaiseAll();
		}

        /// <summary>
        /// Writes even when read-only and skips the debug hooks, but still converts back, fires the
        /// change callback and logs.
        /// </summary>
        public virtual void SetValue(T value)
        {
            InternalSetValueIgnoreReadonly(value);
        }

		/// <summary>
		/// Detaches from the converter, the unit source and the increments, disposes the
		/// incrementer unless it is borrowed from the property this one was copied from, and
		/// disposes the bounded value only when IsSourceOwner is set. The base call then removes
		/// the bounded-value and read-only subscriptions.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_unitConverter != null) _unitConverter.Changed -= OnUnitConverterChanged;
				if (_unitTypeSource != null) _unitTypeSource.PropertyChanged -= OnUnitTypeSourcePropertyChanged;
				UnregisterAndDisposeIncrementer(true);
				if (IsSourceOwner) DisposeSource();
			}
            base.Dispose(disposing);
		}

		private void DisposeSource()
		{
			(BoundedValue as IDisposable)?.Dispose();
		}

        /// <summary>
        /// Unlike the public overloads, the converter and unit stay as they are, and
        /// disposeIncrementer decides whether the old incrementer is disposed. The default
        /// increment is set on the new choice before the bounded value is replaced.
        /// </summary>
        internal virtual void Swap(IBoundedValue<T> boundedValue, IIncrementer<T> incrementer, T defaultIncrement, bool disposeIncrementer)
        {
            ValidateIncrementer(boundedValue, incrementer);
            UnregisterFromPropertyChanged();
            UpdateIncrementer(incrementer, disposeIncrementer);
            _incrementer.Increments.Value = defaultIncrement;
            _boundedValue = boundedValue;
            RegisterToPropertyChanged(_boundedValue);
            RaiseAll();
        }

        internal virtual void SwapIncrements(IIncrementer<T> incrementer, T defaultIncrement, bool disposeIncrementer)
        {
            // Re-registers on the same bounded value, so its handlers are rebuilt without a change
            // of source.
            UnregisterFromPropertyChanged();
            UpdateIncrementer(incrementer, disposeIncrementer);
            _incrementer.Increments.Value = defaultIncrement;
            RegisterToPropertyChanged(_boundedValue);
            // Only notify to refresh on IncrementerProperty
            RaisePropertyChanged(nameof(IncrementsChoice));
            RaisePropertyChanged(nameof(Increments));
            RaisePropertyChanged(nameof(Increment));
        }

		/// <summary>
		/// Sets up only the base notification state. A derived class must call InitializeUnit and
		/// Initialize before any member that reads the converter, bounded value or incrementer.
		/// </summary>
		protected NumericProperty(INotificationLock notificationLock, [CallerMemberName]string callerName = null)
            : base (notificationLock, callerName)
        {
        }

		protected void InitializeUnit(IObservableValue<UnitType> unitTypeSource, IUnitConverter<T> unitConverter, IBoundedValue<T> boundedValue)
		{
            // Without a converter, one is built from the source's current unit and the bounded
            // value's unit.
            InitializeUnitInternal(unitTypeSource, unitConverter ?? new UnitConverter<T>(unitTypeSource.Value, boundedValue.Unit), boundedValue);
		}

		protected void InitializeUnitInternal(IObservableValue<UnitType> unitTypeSource, IUnitConverter<T> unitConverter, IBoundedValue<T> boundedValue)
		{
			// The fixed-unit setup runs first; then the source is stored and watched, so later
			// Value changes go through ChangeUnitType.
			InitializeUnitInternal(unitTypeSource.Value, unitConverter, boundedValue);
			_unitTypeSource = unitTypeSource;
			_unitTypeSource.PropertyChanged += OnUnitTypeSourcePropertyChanged;
		}

		protected void InitializeUnit(UnitType unitType, IUnitConverter<T> unitConverter, IBoundedValue<T> boundedValue)
		{
            InitializeUnitInternal(unitType, unitConverter ?? new UnitConverter<T>(unitType, boundedValue.Unit), boundedValue);
		}

		/// <summary>
		/// Stores the unit, validates a supplied converter against it and the bounded value, and
		/// subscribes OnUnitConverterChanged.
		/// </summary>
		protected void InitializeUnitInternal(UnitType unitType, IUnitConverter<T> unitConverter, IBoundedValue<T> boundedValue)
		{
			_unitType = unitType;
			if (unitConverter != null)
			{
				ValidateUnitTypeChangeCompatibility(unitConverter, boundedValue);
				_unitConverter = unitConverter;
			}
			else
			{
				_unitConverter = new UnitConverter<T>(unitType, boundedValue.Unit);
			}
			_unitConverter.Changed += OnUnitConverterChanged;
		}

		/// <summary>
		/// Wraps a plain list of step sizes in a PredefinedStrategy that shares this property's
		/// notification lock. That is the incrementer type whose Increments setter works.
		/// </summary>
		protected void Initialize(IBoundedValue<T> boundedValue, IEnumerable<T> increments)
		{
			var incrementer = new PredefinedStrategy<T>(increments, NotificationLock);
            Initialize(boundedValue, incrementer);
        }

		/// <summary>
		/// The incrementer comes first; BoundedValue then goes through its setter, which validates
		/// units and sets up subscriptions.
		/// </summary>
		protected void Initialize(IBoundedValue<T> boundedValue, IIncrementer<T> incrementer)
		{
			UpdateIncrementer(incrementer, true);
			BoundedValue = boundedValue;
		}

		/// <summary>
		/// Supplies the value part of the base IsReadOnly and IsAvailable checks.
		/// </summary>
		protected override bool IsValueReadOnly()
		{
			return _boundedValue.IsReadOnly;
		}

        /// <summary>
        /// The base call replaces the translator for the source. The extra handler is attached to
        /// BoundedValue itself, to watch for Resolution changes.
        /// </summary>
        protected override void RegisterToPropertyChanged<TK>(IObservableValue<TK> source)
        {
            base.RegisterToPropertyChanged(source);
            if (BoundedValue == null)
                return;
            BoundedValue.PropertyChanged += OnBoundedValuePropertyChanged;
        }

        /// <summary>
        /// Reads BoundedValue, so callers run it before replacing the field.
        /// </summary>
        protected override void UnregisterFromPropertyChanged()
        {
            base.UnregisterFromPropertyChanged();
            if (BoundedValue == null)
                return;
            BoundedValue.PropertyChanged -= OnBoundedValuePropertyChanged;
        }

		/// <summary>
		/// Used whenever the source, converter or unit changes, since any of them can alter every
		/// displayed number and the limits.
		/// </summary>
		protected void RaiseAll()
		{
			RaisePropertyChanged("Value");
			RaisePropertyChanged("Unit");
			RaisePropertyChanged("DecimalDigits");
			RaisePropertyChanged("Minimum");
			RaisePropertyChanged("Maximum");
			RaisePropertyChanged("IncrementsChoice");
			RaisePropertyChanged("Increments");
			RaisePropertyChanged("Increment");
			RaisePropertyChanged("IsAvailable");
			RaisePropertyChanged("IsReadOnly");
		}

		protected virtual void InternalSetValue(T value)
		{
            // The pre-hook sees the requested value before the read-only check, so it also runs
            // for a write that then throws. The post-hook runs only after a write succeeds.
            DebugInformation.Hook?.PreHook(value, DebugInformation);
            if (IsReadOnly) throw new InvalidOperationException($"The value you are trying to modify" +
                                                                $" is ReadOnly. You can't modify the" +
                                                                $" value :" + DebugInformation.FullName);
            InternalSetValueIgnoreReadonly(value);
            DebugInformation.Hook?.PostHook(value, DebugInformation);
        }

        private void InternalSetValueIgnoreReadonly(T value)
        {
            // Logging is turned off around the store and turned back on only if it was on before.
            // This write is then logged once, with the display-unit value.
            var isLogging = Logger.IsEnabled;
            DeactivateLog();
            var oldValue = _boundedValue.Value;
            // The comparison uses what the bounded value holds after the write, not the requested
            // value. So the callback fires only when the stored value really changes.
            _boundedValue.Value = _unitConverter.ConvertBack(value);
            var storedValue = _boundedValue.Value;
            if(!DefaultGenericValueComparer<T>.AreEquals(oldValue, storedValue))
            {
                _valueChangedCallback?.Invoke();
            }
            if (isLogging) ActivateLog();
            LogSetValue(value);
        }

		/// <summary>
		/// A change to the list of available increments can also change the current increment, so
		/// both are raised.
		/// </summary>
		private void OnIncrementsChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			RaisePropertyChanged("Increments");
			RaisePropertyChanged("Increment");
		}

		private void OnIncrementsPropertyChanged(object sender, PropertyChangedEventArgs arguments)
		{
			// Case-insensitive match on Value; other properties of the increments choice are
			// ignored.
			if (string.Compare(arguments.PropertyName, "Value", StringComparison.InvariantCultureIgnoreCase) != 0)
				return;
			RaisePropertyChanged("Increment");
		}

		private void ValidateIncrementer(IBoundedValue<T> sourceValue, IIncrementer<T> incrementer)
		{
			if (incrementer == null)
			{
                throw new ArgumentNullException($"{nameof(incrementer)} has to be non null.");
			}
		}

		private static void ValidateBoundedValue(IBoundedValue<T> boundedValue)
		{
			if (boundedValue == null)
			{
				throw new ArgumentNullException("Bounded value is null.");
			}
		}

		/// <summary>
		/// Checks that the converter's source unit matches the bounded value and can convert to the
		/// new unit; a failed check throws before anything changes. It then sets Unit and raises
		/// NumericPropertyUnitChanged. The converter is retargeted without triggering
		/// OnUnitConverterChanged, and every property is re-raised.
		/// </summary>
		private void ChangeUnitType(UnitType unitType)
		{
			ValidateUnitConversion(unitType, _boundedValue.Unit, _unitConverter);
			_unitType = unitType;
			RaiseUnitChanged(this, null);
			UpdateConverterTargetUnit(unitType);
			RaiseAll();
		}

		private void UpdateConverterTargetUnit(UnitType unitType)
		{
			_unitConverter.Changed -= OnUnitConverterChanged;
			_unitConverter.TargetUnit = unitType;
			_unitConverter.Changed += OnUnitConverterChanged;
		}

        private void UpdateConverterSourceUnit(UnitType unitType)
        {
            _unitConverter.Changed -= OnUnitConverterChanged;
            _unitConverter.SourceUnit = unitType;
            _unitConverter.Changed += OnUnitConverterChanged;
        }

		/// <summary>
		/// Throws NotSupportedException when the source units differ or when the converter reports
		/// the pair as not convertible.
		/// </summary>
		private static void ValidateUnitConversion(UnitType unitConverterTargetType, UnitType boundedValueUnitType, IUnitConverter<T> unitConverter)
		{
            ValidateConverterSourceUnit(boundedValueUnitType, unitConverter.SourceUnit);
            if (!unitConverter.IsConvertible(unitConverterTargetType, boundedValueUnitType))
                throw new NotSupportedException($"Conversion from/to {boundedValueUnitType}" +
                                                $" to/from {unitConverterTargetType} is not supported.");
		}

		/// <summary>
		/// Only Resolution changes matter. They reach the incrementer only when the bounded value
		/// reports a valid resolution; otherwise the incrementer keeps its current resolution.
		/// </summary>
		private void OnBoundedValuePropertyChanged(object o, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			if (string.Compare(propertyChangedEventArgs.PropertyName, "Resolution", StringComparison.InvariantCultureIgnoreCase) != 0)
				return;
			if (_boundedValue.HasValidResolution)
			{
				_incrementer.Resolution = _boundedValue.Resolution;
			}
		}

		private static void ValidateConverterSourceUnit(UnitType boundedValueUnitType, UnitType converterUnitType)
		{
			if (!boundedValueUnitType.Equals(converterUnitType))
			{
				throw new NotSupportedException($"{nameof(boundedValueUnitType)} and {nameof(converterUnitType)} must be the same unit type.");
			}
		}

		private void ValidateConverter(IUnitConverter<T> converter)
		{
			if (converter == null)
			{
				throw new ArgumentNullException($"{nameof(converter)} has to be non null.");
			}
		}

		/// <summary>
		/// The null checks come first because the unit checks after them dereference both
		/// arguments.
		/// </summary>
		private void ValidateSwapArguments(IBoundedValue<T> boundedValue, IUnitConverter<T> converter)
		{
			ValidateConverter(converter);
			ValidateBoundedValue(boundedValue);
			ValidateConverterSourceUnit(boundedValue.Unit, converter.SourceUnit);
			ValidateUnitConversion(converter.TargetUnit, boundedValue.Unit, converter);
		}

		/// <summary>
		/// Both increments handlers are detached behind null checks. With disposeIncrementer false,
		/// or for the incrementer borrowed by a copy, the field keeps the old incrementer until the
		/// caller replaces it, and it is not disposed.
		/// </summary>
		private void UnregisterAndDisposeIncrementer(bool disposeIncrementer)
		{
			if (_incrementer == null)
				return;
			if(_incrementer.Increments != null && _incrementer.Increments.AvailableValues != null)
				_incrementer.Increments.AvailableValues.CollectionChanged -= OnIncrementsChanged;
			if(_incrementer.Increments != null)
				_incrementer.Increments.PropertyChanged -= OnIncrementsPropertyChanged;
			if (disposeIncrementer && _incrementer != _sharedIncrementer)
			{
				_incrementer.Dispose();
				_incrementer = null;
			}
		}

		/// <summary>
		/// The same instance returns early, so it is neither disposed nor subscribed twice. A new
		/// incrementer needs non-null Increments and AvailableValues for the subscriptions below.
		/// </summary>
		private void UpdateIncrementer(IIncrementer<T> incrementer, bool disposeIncrementer)
		{
			if (_incrementer == incrementer)
				return;
			UnregisterAndDisposeIncrementer(disposeIncrementer);
			_incrementer = incrementer;
			_incrementer.Increments.AvailableValues.CollectionChanged += OnIncrementsChanged;
			_incrementer.Increments.PropertyChanged += OnIncrementsPropertyChanged;
		}

		/// <summary>
		/// Runs when the converter reports a change from outside; this class detaches the handler
		/// while it retargets the converter itself. A moved target unit becomes Unit and is
		/// announced, then the converter is revalidated. A failed check throws from inside the
		/// converter's Changed event.
		/// </summary>
		private void OnUnitConverterChanged(object sender, EventArgs e)
		{
			if (_unitType != _unitConverter.TargetUnit)
			{
				_unitType = _unitConverter.TargetUnit;
				RaiseUnitChanged(this, null);
				RaisePropertyChanged("Unit");
			}
			ValidateUnitTypeChangeCompatibility(_unitConverter, _boundedValue);
			ValidateUnitConversion(_unitType, _boundedValue.Unit, _unitConverter);
			RaiseAll();
		}

		private void OnUnitTypeSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Exact, case-sensitive match on Value, unlike the other handlers in this class.
			if (e.PropertyName == "Value")
			{
				ChangeUnitType(_unitTypeSource.Value);
			}
		}

		private void RaiseUnitChanged(object sender, EventArgs e)
		{
			NumericPropertyUnitChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Shared event args, so each Minimum or Maximum notification needs no new allocation.
        /// </summary>
        private static readonly PropertyChangedEventArgs MinimumPropertyChangedEventArgs = new PropertyChangedEventArgs("Minimum");
        private static readonly PropertyChangedEventArgs MaximumPropertyChangedEventArgs = new PropertyChangedEventArgs("Maximum");

        #region implementing the INumericProperty interface

        /// <summary>
        /// Has no body here, so the arguments are ignored unless a derived class overrides it.
        /// </summary>
        public virtual void UpdateUnitParameters(UnitType targetUnit, IEnumerable<T> increments, T defaultIncrement, int decimalDigits)
        {

        }

        public virtual void NotifyMinimumPropertyChanged()
        {
            NotifyPropertyChanged(MinimumPropertyChangedEventArgs);
        }

        public virtual void NotifyMaximumPropertyChanged()
        {
            NotifyPropertyChanged(MaximumPropertyChangedEventArgs);
        }

        #endregion

        /// <summary>
        /// Returns the live incrementer instance.
        /// </summary>
        internal virtual IIncrementer<T> Incrementer()
        {
            return _incrementer;
        }
    }
}
