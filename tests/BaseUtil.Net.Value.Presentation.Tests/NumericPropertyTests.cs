/*
 * Jobs 5 and 8: NumericProperty showing a bounded value in a display unit with per-unit
 * increments and decimal digits, and SwappableNumericProperty; the unit, converter and increment
 * rules they rest on.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Unit.Builder;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation.Builder;
using Xunit;

namespace BaseUtil.Net.Value.Presentation.Tests
{
    /// <summary>
    /// Checks a numeric property that stores a length in meters but shows and edits it in a display
    /// unit, converting value, bounds and steps, and taking the allowed increments and decimal
    /// digits from parameters registered per display unit. A shared builder gives each test the
    /// same start: 1.5 m within 0 to 2 m, shown in millimeters. The tests cover unit switching by
    /// setter, by an observable and by converter, the increment and read-only rules, and a
    /// swappable wrapper that rebinds its notifications and writes to another property.
    /// </summary>
    public class NumericPropertyTests
    {
        /// <summary>
        /// Each AddUnitParameters call gives, for one display unit, the allowed increments, the
        /// default increment and the decimal digits; the second SetUnit argument picks millimeter
        /// as the starting display unit.
        /// </summary>
        private static LocalNumericPropertyBuilder<double> Builder()
        {
            return new LocalNumericPropertyBuilder<double>()
                .SetValue(1.5)
                .SetBoundary(0, 2)
                .SetResolution(0.001)
                .SetUnit(UnitType.Meter, UnitType.Millimeter)
                .AddUnitParameters(UnitType.Millimeter, new[] { 1.0, 10.0, 100.0 }, 10.0, 1)
                .AddUnitParameters(UnitType.Meter, new[] { 0.01, 0.1 }, 0.1, 3);
        }

        [Fact]
        public void ShowsStoredValueInDisplayUnitAndStepsByDefaultIncrement()
        {
            var property = Builder().BuildResult("Length");

            // The stored 1.5 m and the bounds 0 and 2 m appear in millimeters as 1500, 0 and 2000,
            // while digits and increment come from the millimeter parameters.
            Assert.Equal(1500, property.Value);
            Assert.Equal(0, property.Minimum);
            Assert.Equal(2000, property.Maximum);
            Assert.Equal(1, property.DecimalDigits);
            Assert.Equal(10, property.Increment);

            // The argument counts steps: 1500 + 2 × 10 = 1520 mm, stored as 1.52 m.
            property.IncrementValue(2);
            Assert.Equal(1.52, property.BoundedValue.Value, 10);
            // 100 is accepted because it is one of the millimeter increments; a value outside the
            // list is refused in the increment rules test.
            property.Increment = 100;
            property.DecrementValue();
            Assert.Equal(1420, property.Value, 10);
            // 5000 mm is 5 m, above the 2 m maximum, so the stored value is clamped to 2.
            property.Value = 5000;
            Assert.Equal(2, property.BoundedValue.Value);
        }

        [Fact]
        public void UnitChangeSwitchesConversionIncrementsAndDecimalDigits()
        {
            var property = Builder().BuildResult();

            // Switching to meters reloads the meter parameters and shows the stored value without
            // scaling, as 1.5.
            property.Unit = UnitType.Meter;

            Assert.Equal(1.5, property.Value);
            Assert.Equal(new[] { 0.01, 0.1 }, property.Increments);
            Assert.Equal(0.1, property.Increment);
            Assert.Equal(3, property.DecimalDigits);
            // Second is refused; the unit rules test shows that registered parameters alone do not
            // make a time unit fit a length.
            Assert.Throws<NotSupportedException>(() => property.Unit = UnitType.Second);
        }

        [Fact]
        public void ObservableDisplayUnitDrivesTheUnit()
        {
            var unit = new ObservableValue<UnitType>(UnitType.Millimeter);
            // The display unit here comes from an observable, so the observable, not the Unit
            // setter, decides it.
            var property = Builder().SetUnit(UnitType.Meter, unit).BuildResult();
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Changing the observable alone converts the shown value and raises a Unit
            // notification.
            unit.Value = UnitType.Meter;

            Assert.Equal(UnitType.Meter, property.Unit);
            Assert.Equal(1.5, property.Value);
            Assert.Contains("Unit", changed);
            // While the unit is bound to the observable, setting it directly is refused.
            Assert.Throws<NotSupportedException>(() => property.Unit = UnitType.Millimeter);
        }

        [Fact]
        public void UnitAndConverterRules()
        {
            // A time unit cannot display a meter value even when parameters are registered for it.
            Assert.Throws<NotSupportedException>(() => Builder().SetUnit(UnitType.Meter, UnitType.Second)
                .AddUnitParameters(UnitType.Second, new[] { 1.0 }, 1.0, 0).BuildResult());
            // Centimeter has no registered parameters, so it is refused as the starting display
            // unit.
            Assert.Throws<NotSupportedException>(() => Builder().SetUnit(UnitType.Meter, UnitType.Centimeter).BuildResult());
            // The converter's second unit must match the stored unit, meter; second does not.
            Assert.Throws<SettingsPropertyWrongTypeException>(() =>
                Builder().SetUnitConverter(new UnitConverter<double>(UnitType.Millimeter, UnitType.Second)).BuildResult());

            var property = Builder().BuildResult();
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Millimeter as the converter's second unit mismatches the stored meter, so this is
            // refused.
            Assert.Throws<SettingsPropertyWrongTypeException>(() => property.UnitConverter = new UnitConverter<double>(UnitType.Meter, UnitType.Millimeter));
            // The converter's first unit becomes the display unit, so a valid converter changes
            // both Unit and the shown value.
            property.UnitConverter = new UnitConverter<double>(UnitType.Centimeter, UnitType.Meter);
            Assert.Equal(UnitType.Centimeter, property.Unit);
            // 1.5 m × 100 = 150 cm.
            Assert.Equal(150, property.Value, 10);
            Assert.Contains("Unit", changed);
            Assert.Contains("Value", changed);
        }

        [Fact]
        public void IncrementRules()
        {
            var property = Builder().BuildResult();

            // An empty increment list is refused, since there would be no step to pick.
            Assert.Throws<ArgumentException>(() => property.Increments = new double[0]);
            Assert.Throws<ArgumentException>(() => property.Increment = 7);
            // A predefined strategy needs a non-null second argument.
            Assert.Throws<ArgumentException>(() => new PredefinedStrategy<string>(new[] { "a" }, null));
            // The test expects a resolution of 0.002 to be refused when the property is built.
            Assert.Throws<NotSupportedException>(() => Builder().SetResolution(0.002).BuildResult());
            // Replacing the list resets the current increment to its first entry, 5.
            property.Increments = new[] { 5.0, 50.0 };
            Assert.Equal(5, property.Increment);
        }

        [Fact]
        public void ReadOnlyPropertyRefusesValueButNotSetValue()
        {
            var property = Builder().SetReadOnly(true).BuildResult();

            // Read-only blocks both the Value setter and stepping.
            Assert.Throws<InvalidOperationException>(() => property.Value = 1000);
            Assert.Throws<InvalidOperationException>(() => property.IncrementValue());
            // SetValue skips the read-only check; 1000 mm is stored as 1 m.
            property.SetValue(1000);
            Assert.Equal(1, property.BoundedValue.Value);
        }

        [Fact]
        public void SwappableNumericPropertyFollowsTheNewSource()
        {
            var first = Builder().BuildResult();
            var second = Builder().SetValue(0.5).BuildResult();
            // The wrapper starts on the first property and raises events under its own name.
            var swappable = new SwappableNumericProperty<double>(first);
            var changed = new List<string>();
            swappable.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Swapping re-announces every exposed property, 11 notifications in all, and shows the
            // second source's 0.5 m as 500 mm.
            swappable.SwapSource(second);
            Assert.Equal(11, changed.Count);
            Assert.Equal(500, swappable.Value);

            changed.Clear();
            // After the swap the old source's changes no longer reach the wrapper's listeners.
            first.Value = 100;
            Assert.Empty(changed);
            // Writes go to the new source: 700 mm is stored as 0.7 m.
            swappable.Value = 700;
            Assert.Equal(0.7, second.BoundedValue.Value, 10);
            Assert.Contains("Value", changed);
        }
    }
}
