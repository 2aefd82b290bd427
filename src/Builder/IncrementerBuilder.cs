/*
 * Holds an incrementer strategy and a unit converter for building numeric properties. The
 * incrementer exposes a list of increment choices, and its resolution is checked against a bounded
 * value. When the bounded value uses another unit than the property, AdjustResolution first
 * converts the resolution through the unit converter. Before converting, it checks that the
 * converter's source and target units match. AppendCreationalDetails reports the strategy type and
 * the increment items for logging. Reset clears both settings.
 */
using System;
using System.Configuration;
using System.Text;
using BaseUtil.Net.Unit;
namespace BaseUtil.Net.Value.Presentation.Builder
{
    internal class IncrementerBuilder<T> where T :IComparable
    {
        private IIncrementer<T> _incrementer;
        private IUnitConverter<T> _unitConverter;

        public IncrementerBuilder()
        {
            Reset();
        }

        public void Reset()
        {
            _incrementer = null;
            _unitConverter = null;
        }

        public bool IsIncrementerDefined()
        {
            return _incrementer != null;
        }

        /// <summary>
        /// The strategy cannot be null. A new call replaces the strategy that was stored before.
        /// </summary>
        public void SetIncrementerStrategy(IIncrementer<T> incrementerStrategy)
        {
            if(incrementerStrategy == null) throw new ArgumentNullException(nameof(incrementerStrategy));
            _incrementer = incrementerStrategy;
        }

        public IncrementerBuilder<T> SetUnitConverter(IUnitConverter<T> unitTypeConverter)
        {
            if(unitTypeConverter == null) throw new ArgumentNullException($"The unitTypeConverter {nameof(unitTypeConverter)} has to be non null.");
            _unitConverter = unitTypeConverter;
            return this;
        }

        public void AppendCreationalDetails(StringBuilder stringBuilder)
        {
            if (!IsIncrementerDefined()) return;
            // The test matches by name: a closed type such as PredefinedStrategy<double> has a
            // full name that begins with the generic definition's full name.
            if (_incrementer.GetType().FullName.Contains(typeof(PredefinedStrategy<>).FullName))
            {
                stringBuilder.AppendLine($"The Incrementer Strategy has the following type : \"{typeof(PredefinedStrategy<>)}\"");
            }
            if (_incrementer.GetType().FullName.Contains(typeof(RatioStrategy<>).FullName))
            {
                stringBuilder.AppendLine($"The Incrementer Strategy has the following type : \"{typeof(RatioStrategy<>)}\"");
            }
            stringBuilder.AppendLine($"The Incrementer is : \"{_incrementer}\"");
            stringBuilder.AppendLine($"The Increment list : \"{_incrementer.Increments}\" ");
            stringBuilder.AppendLine("Contain the following items : ");
            // Items are appended on one line, each in quotes and followed by " , ", and no line
            // break is added after the last item.
            foreach (var increment in _incrementer.Increments.AvailableValues)
            {
                stringBuilder.Append($" \"{increment}\" , ");
            }
        }

        public IIncrementer<T> BuildAccessor()
        {
            return _incrementer;
        }

        /// <summary>
        /// Returns true when the bounded value has no valid resolution, without looking at the
        /// incrementer. Otherwise an incrementer must be defined, because its compatibility check
        /// is called.
        /// </summary>
        public bool IsResolutionCompatibleWithIncrementList(UnitType propertyUnitType, IBoundedValue<T> boundedValue)
        {
            if (!boundedValue.HasValidResolution)  return true;
            var transformedResolutionValue = AdjustResolution(propertyUnitType, boundedValue);
            return _incrementer.IsCompatibleWithResolution(transformedResolutionValue);
        }

        public T AdjustResolution(UnitType propertyUnitType, IBoundedValue<T> boundedValue)
        {
            if(boundedValue == null) throw new ArgumentNullException(nameof(boundedValue));
            // The unit converter is required even when the units match, because this check runs
            // before the units are compared.
            if (_unitConverter == null) throw new InvalidOperationException("Unit Converter must be set before this action.");
            // With equal units the raw resolution is returned unchanged. With different units the
            // converter translates it into the property's unit.
            if (propertyUnitType != boundedValue.Unit)
            {
                ValidateConverter(propertyUnitType, boundedValue.Unit);
                return _unitConverter.Convert(boundedValue.Resolution);
            }

            return boundedValue.Resolution;
        }

        /// <summary>
        /// The converter's source unit must match the bounded value's unit. Its target unit must
        /// match the property's unit unless the property unit is Undefined. For example, a property
        /// with unit Undefined accepts any target unit, as long as the source unit matches.
        /// </summary>
        private void ValidateConverter(UnitType propertyUnitType, UnitType boundedValueUnitType)
        {
            if(_unitConverter.SourceUnit!= boundedValueUnitType) throw new SettingsPropertyWrongTypeException($"The unitTypeConverter.SourceUnit: " +
                                                                                                              $"{_unitConverter.SourceUnit} " +
                                                                                                              $"has to be the same type than the BondedValue type {boundedValueUnitType}.");
            if (_unitConverter.TargetUnit != propertyUnitType && propertyUnitType != UnitType.Undefined) throw new SettingsPropertyWrongTypeException($"The unitTypeConverter.TargetUnit: " +
                                                                                                                                                     $"{_unitConverter.TargetUnit} has to be the same type " +
                                                                                                                                                     $"than the unit type than the property type {propertyUnitType}.");
        }
        
        /// <summary>
        /// Returns the strategy's own increment list. It requires an incrementer to be defined.
        /// </summary>
        internal IChoiceProperty<T> IncrementChoices()
        {
            return _incrementer.Increments;
        }
    }
}
