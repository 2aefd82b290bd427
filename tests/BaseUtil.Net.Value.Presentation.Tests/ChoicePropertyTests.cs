/*
 * Jobs 6, 7 and 10: ChoiceProperty over a choice value, ConvertibleChoiceProperty and
 * ChoicePropertyConverter both ways, and the Null placeholders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation.Builder;
using Xunit;

namespace BaseUtil.Net.Value.Presentation.Tests
{
    public class ChoicePropertyTests
    {
        /// <summary>
        /// Parses text to numbers and formats numbers back to text, so converted values can be
        /// compared as strings.
        /// </summary>
        private class NumberText : IConverter<string, int>
        {
            public int Convert(string value) => int.Parse(value);
            public string ConvertBack(int value) => value.ToString();
        }

        /// <summary>
        /// Exposes the protected RegisterToPropertyChanged so a test can register the same
        /// ChoiceValue a second time.
        /// </summary>
        private class ReRegistering : ChoiceProperty<string>
        {
            /// <summary>
            /// The second base argument is null, and the fourth is an external read-only flag.
            /// </summary>
            public ReRegistering(IChoiceValue<string> choiceValue, IObservableValue<bool> externalReadOnly) : base(choiceValue, null, "Owner", externalReadOnly) { }
            public void RegisterAgain() => RegisterToPropertyChanged(ChoiceValue);
        }

        private static ChoiceProperty<string> Build(params string[] items)
        {
            // Every property built this way gets the debug name "Mode".
            return new LocalChoicePropertyBuilder<string>().SetAvailableItems(items.AsEnumerable()).BuildResult("Mode");
        }

        [Fact]
        public void SelectsAmongAvailableItemsAndRefusesOthers()
        {
            var property = Build("low", "mid", "high");

            // A new choice starts on the first item.
            Assert.Equal("low", property.Value);
            property.SelectNext();
            Assert.Equal("mid", property.Value);
            property.SelectLast();
            // SelectNext on the last item stays on it; it does not wrap to the first.
            property.SelectNext();
            Assert.Equal("high", property.Value);
            property.SelectPrevious();
            Assert.Equal("mid", property.Value);
            property.SelectFirst();
            Assert.Equal("low", property.Value);
            // A value outside AvailableValues is refused.
            Assert.Throws<ArgumentException>(() => property.Value = "other");
        }

        [Fact]
        public void SwappedChoiceValueAndItemsAreFollowed()
        {
            var items = new ObservableList<string> { "a", "b" };
            // SetValue makes "b" the starting selection.
            var property = new LocalChoicePropertyBuilder<string>().SetAvailableItems(items).SetValue("b").BuildResult();
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Removing the selected item moves the selection to the remaining "a".
            items.Remove("b");
            Assert.Equal("a", property.Value);

            // After ChoiceValue is replaced, the property follows the new value "x" and its items,
            // and raises "AvailableValues".
            property.ChoiceValue = Build("x", "y").ChoiceValue;
            Assert.Equal("x", property.Value);
            Assert.Equal(new[] { "x", "y" }, property.AvailableValues);
            Assert.Contains("AvailableValues", changed);
        }

        [Fact]
        public void ReadOnlyChoiceRefusesSelection()
        {
            var property = new LocalChoicePropertyBuilder<string>().SetAvailableItems(new[] { "a", "b" }.AsEnumerable()).SetReadOnly(true).BuildResult();
            Assert.Throws<InvalidOperationException>(() => property.Value = "b");

            // Read-only can also come from a value accessor, here fixed to true. SelectNext is
            // then refused as well.
            var lockedValue = new LocalChoicePropertyBuilder<string>().SetAvailableItems(new[] { "a", "b" }.AsEnumerable())
                .SetReadOnly(new LocalValueAccessor<bool>(true)).BuildResult();
            Assert.Throws<InvalidOperationException>(() => lockedValue.SelectNext());

            var external = new ObservableValue<bool>(false);
            var externallyLocked = new ReRegistering(Build("a", "b").ChoiceValue, external);
            // After registering twice, the exact list below still demands a single notification
            // for each name.
            externallyLocked.RegisterAgain();
            var changed = new List<string>();
            externallyLocked.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Turning the external flag on makes the property unavailable. It raises IsAvailable
            // and then IsReadOnly, once each.
            external.Value = true;
            Assert.False(externallyLocked.IsAvailable);
            Assert.Equal(new[] { "IsAvailable", "IsReadOnly" }, changed);
        }

        [Fact]
        public void ConvertibleChoicePropertyConvertsBothWays()
        {
            var source = new LocalChoicePropertyBuilder<int>().SetAvailableItems(new[] { 1, 2, 3 }.AsEnumerable()).BuildResult();
            // NumberText turns the int source into a string view.
            var property = new ConvertibleChoicePropertyBuilder<int, string>().SetSourceValue(source.ChoiceValue).SetConverter(new NumberText()).BuildResult();

            // "3" is converted back to 3 and written to the source.
            property.Value = "3";

            Assert.Equal(3, source.Value);
            Assert.Equal("3", property.Value);
            // The available items are shown in converted form.
            Assert.Equal(new[] { "1", "2", "3" }, property.AvailableValues);
        }

        [Fact]
        public void ChoicePropertyConverterConvertsBothWaysAndFollowsSource()
        {
            var source = new LocalChoicePropertyBuilder<int>().SetAvailableItems(new[] { 1, 2 }.AsEnumerable()).BuildResult();
            // Wraps an existing ChoiceProperty, whereas the builder above wraps only its choice
            // value.
            var property = new ChoicePropertyConverter<int, string>(new NumberText(), source);
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            property.Value = "2";
            Assert.Equal(2, source.Value);
            Assert.Contains("Value", changed);

            // When the source's ChoiceValue is swapped, the converter follows: the items and the
            // selection are converted again.
            source.ChoiceValue = new LocalChoicePropertyBuilder<int>().SetAvailableItems(new[] { 7, 8 }.AsEnumerable()).BuildResult().ChoiceValue;
            Assert.Equal(new[] { "7", "8" }, property.AvailableValues);
            Assert.Equal("7", property.Value);
        }

        [Fact]
        public void NullPlaceholdersReadDefaultsAndRefuseWrites()
        {
            // These are the placeholders: shared empty value and choice properties, and a numeric
            // one given a colour.
            var value = NullValueProperty<int>.EmptyValueProperty;
            var numeric = new NullNumericProperty<double>(new Color(255, 1, 2, 3));
            var choice = NullChoiceProperty<string>.EmptyChoiceProperty;

            Assert.Equal(0, value.Value);
            Assert.False(value.IsAvailable);
            Assert.Throws<InvalidOperationException>(() => value.Value = 1);
            Assert.True(numeric.IsReadOnly);
            // The numeric placeholder passes its colour on to its increments choice.
            Assert.Equal(new Color(255, 1, 2, 3), numeric.IncrementsChoice.Color);
            Assert.Throws<InvalidOperationException>(() => numeric.IncrementValue());
            Assert.True(choice.IsEmpty);
            Assert.Empty(choice.AvailableValues);
            Assert.Throws<InvalidOperationException>(() => choice.SelectNext());

            var increments = numeric.IncrementsChoice;
            var debug = new DebugInformation(1, "Owner");
            // DebugInformation starts null, and it can be set even though writes to the value are
            // refused.
            Assert.Null(increments.DebugInformation);
            increments.DebugInformation = debug;
            Assert.Same(debug, increments.DebugInformation);
        }
    }
}
