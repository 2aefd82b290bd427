/*
 * Job 3: BoundedValue clamping, snapping, re-adjusting on new limits or resolution, and reporting
 * adjustments.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value;
using Xunit;

namespace BaseUtil.Net.Value.Presentation.Tests
{
    /// <summary>
    /// Unless a test needs other limits, it uses a BoundedValue&lt;double&gt; on 0 to 10 with
    /// resolution 0.5.
    /// </summary>
    public class BoundedValueTests
    {
        private static BoundedValue<double> Create(double value = 0)
        {
            // Going by the assertions, the arguments are minimum, maximum, value and resolution.
            return new BoundedValue<double>(0.0, 10.0, value, 0.5);
        }

        [Fact]
        public void ValueIsSnappedAndClampedWithValueAdjustedRaised()
        {
            var value = Create();
            var adjustments = new List<ValueAdjustedEventArgs<double>>();
            value.ValueAdjusted += (s, e) => adjustments.Add(e);

            // 3.3 snaps to the nearest multiple of 0.5: 3.3 / 0.5 = 6.6, which rounds to 7, giving
            // 3.5.
            value.Value = 3.3;
            Assert.Equal(3.5, value.Value);

            // 12 is above the maximum and is clamped to 10. This is the second adjustment, so
            // adjustments[1] carries requested 12 and adjusted 10.
            value.Value = 12;
            Assert.Equal(10, value.Value);
            Assert.Equal(12, adjustments[1].RequestedValue);
            Assert.Equal(10, adjustments[1].AdjustedValue);
            Assert.True(value.IsValueOutOfBound(-1));
            Assert.False(value.IsValueOutOfBound(5));
        }

        [Fact]
        public void NewMaximumMinimumAndResolutionReadjustTheValue()
        {
            var value = Create(8);
            var changed = new List<string>();
            value.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Lowering the maximum below the value 8 pulls the value down to 6 and raises
            // PropertyChanged for "Maximum".
            value.Maximum = 6;
            Assert.Equal(6, value.Value);
            Assert.Contains("Maximum", changed);

            value.Maximum = 10;
            // Raising the minimum to 7 lifts the value from 6 to 7.
            value.Minimum = 7;
            Assert.Equal(7, value.Value);

            value.SetValues(0, 10, 4.4);
            // 4.4 at resolution 2 snaps to 4, because 4.4 / 2 = 2.2 rounds to 2.
            value.Resolution = 2;
            Assert.Equal(4, value.Value);
            Assert.Contains("Resolution", changed);
        }

        [Fact]
        public void SetValuesWithResolutionAndForceAdjust()
        {
            var value = Create();

            // This four-argument form takes minimum, maximum, resolution and value. 2.6 at
            // resolution 1 rounds to 3.
            value.SetValues(-5, 5, 1, 2.6);

            Assert.Equal(-5, value.Minimum);
            Assert.Equal(5, value.Maximum);
            Assert.Equal(1, value.Resolution);
            Assert.Equal(3, value.Value);
            // A value already on the grid and inside the limits stays at 3.
            value.ForceAdjust();
            Assert.Equal(3, value.Value);
        }

        [Fact]
        public void InvalidLimitsAndUnlimitedResolutionRules()
        {
            // A minimum of 5 above a maximum of 1 is refused, and so is a negative resolution.
            Assert.Throws<ArgumentException>(() => new BoundedValue<int>(5, 1, 3, 1));
            Assert.Throws<ArgumentException>(() => new BoundedValue<int>(0, 10, 3, -1));

            // Without a resolution the value stays unsnapped at 1.23, and setting a resolution
            // later is refused.
            var unlimited = new BoundedValue<double>(0.0, 10.0, 1.23);
            Assert.Equal(1.23, unlimited.Value);
            Assert.False(unlimited.HasValidResolution);
            Assert.Throws<NotSupportedException>(() => unlimited.Resolution = 1);
        }

        [Fact]
        public void ReadOnlyBoundedValueRefusesWrites()
        {
            // The fifth argument, true, makes the value read-only.
            var value = new BoundedValue<int>(0, 10, 5, 1, true);
            Assert.Throws<InvalidOperationException>(() => value.Value = 2);
        }
    }
}
