/*
 * Converts numeric values between units of the same family by their factor to the family's base
 * unit (metre, second). None, Undefined and equal units convert as identity; units of different
 * families are not convertible and throw NotSupportedException on conversion.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value;

namespace BaseUtil.Net.Unit.Builder
{
    public class UnitConverter<T> : IUnitConverter<T> where T : IComparable
    {
        #region Fields

        /// <summary>
        /// Each unit's family and its size in the family's base unit.
        /// </summary>
        private static readonly Dictionary<UnitType, Tuple<string, decimal>> Factors = new Dictionary<UnitType, Tuple<string, decimal>>
        {
            { UnitType.Millimeter, Tuple.Create("Length", 0.001m) },
            { UnitType.Centimeter, Tuple.Create("Length", 0.01m) },
            { UnitType.Meter, Tuple.Create("Length", 1m) },
            { UnitType.Millisecond, Tuple.Create("Time", 0.001m) },
            { UnitType.Second, Tuple.Create("Time", 1m) }
        };

        /// <summary>
        /// The unit values are stored in; Convert reads from it and ConvertBack returns to it.
        /// </summary>
        private UnitType _sourceUnit;
        private UnitType _targetUnit;

        #endregion

        #region Events

        public event EventHandler Changed;

        #endregion

        #region Properties

        public UnitType SourceUnit
        {
            get { return _sourceUnit; }
            set
            {
                // Setting the unit it already has raises nothing; any real change raises Changed
                // at once, so listeners can convert again.
                if (_sourceUnit == value) return;
                _sourceUnit = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public UnitType TargetUnit
        {
            get { return _targetUnit; }
            set
            {
                if (_targetUnit == value) return;
                _targetUnit = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Construction

        /// <summary>
        /// The target unit comes first here; fields are set directly, so construction raises no
        /// Changed.
        /// </summary>
        public UnitConverter(UnitType targetUnit, UnitType sourceUnit)
        {
            _targetUnit = targetUnit;
            _sourceUnit = sourceUnit;
        }

        #endregion

        #region Functions

        public T Convert(T value)
        {
            // Example: source Millimeter, target Centimeter, value 250 gives 250 × 0.001 / 0.01 =
            // 25.
            return Scale(value, SourceUnit, TargetUnit);
        }

        public T ConvertBack(T value)
        {
            // The same factors are swapped: with the units above, 25 goes back to 25 × 0.01 /
            // 0.001 = 250.
            return Scale(value, TargetUnit, SourceUnit);
        }

        public bool IsConvertible(UnitType targetUnit, UnitType sourceUnit)
        {
            if (IsIdentity(targetUnit, sourceUnit)) return true;
            // Both units must be listed in Factors and share a family name, so Meter and Second
            // give false; identity pairs are accepted before the lookup, as they need no factor.
            return Factors.TryGetValue(targetUnit, out var target) && Factors.TryGetValue(sourceUnit, out var source)
                && target.Item1 == source.Item1;
        }

        private static bool IsIdentity(UnitType targetUnit, UnitType sourceUnit)
        {
            // A missing unit on either side means there is no unit to convert, so the value passes
            // through unchanged, as it does for equal units.
            return targetUnit == sourceUnit
                || targetUnit == UnitType.None || targetUnit == UnitType.Undefined
                || sourceUnit == UnitType.None || sourceUnit == UnitType.Undefined;
        }

        private T Scale(T value, UnitType from, UnitType to)
        {
            // Identity is checked before IsConvertible; a null reference value is returned as is
            // rather than converted.
            if (IsIdentity(to, from) || value == null) return value;
            if (!IsConvertible(to, from)) throw new NotSupportedException($"Conversion from {from} to {to} is not supported.");
            // The value goes through decimal: multiplied into the base unit, then divided by the
            // target's size, and the result is turned back into T by NumericHelper.
            return NumericHelper.FromDecimal<T>(NumericHelper.ToDecimal(value) * Factors[from].Item2 / Factors[to].Item2);
        }

        #endregion
    }
}
