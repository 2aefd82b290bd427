/*
 * Converts values between a source unit (the unit a value is stored in) and a target unit (the
 * unit it is shown in), and reports unit changes through Changed.
 */
using System;

namespace BaseUtil.Net.Unit
{
    public interface IUnitConverter<T>
    {
        /// <summary>
        /// Raised when SourceUnit or TargetUnit is set to a new unit.
        /// </summary>
        event EventHandler Changed;

        UnitType SourceUnit { get; set; }

        UnitType TargetUnit { get; set; }

        /// <summary>
        /// Converts a value from SourceUnit to TargetUnit.
        /// </summary>
        T Convert(T value);

        /// <summary>
        /// Converts a value from TargetUnit back to SourceUnit.
        /// </summary>
        T ConvertBack(T value);

        /// <summary>
        /// Tells whether a value in sourceUnit can be shown in targetUnit.
        /// </summary>
        bool IsConvertible(UnitType targetUnit, UnitType sourceUnit);
    }
}
