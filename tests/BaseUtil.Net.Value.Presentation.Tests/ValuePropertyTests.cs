/*
 * Jobs 4, 9 and 11: ValueProperty over an observable value through a converter, a caller's
 * decorator, and the read-only list property; IsReadOnly changes of the source are forwarded as
 * IsAvailable and IsReadOnly.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using Xunit;

namespace BaseUtil.Net.Value.Presentation.Tests
{
    /// <summary>
    /// Checks ValueProperty, which exposes an observable value through an optional converter,
    /// together with a caller-written decorator and the list-backed property. Reads go through
    /// Convert and writes through ConvertBack to the source, and Value is announced again when the
    /// converter signals a change or the source is swapped. A source turning read-only shows up as
    /// IsAvailable and IsReadOnly notifications, and the decorator forwards values and events under
    /// its own name until disposed.
    /// </summary>
    public class ValuePropertyTests
    {
        /// <summary>
        /// Doubles on the way out and halves with integer division on the way back, so odd inputs
        /// lose their remainder.
        /// </summary>
        private class DoublingConverter : IValueConverter<int>
        {
            public event EventHandler Changed;
            public int Convert(int value) => value * 2;
            public int ConvertBack(int value) => value / 2;
            /// <summary>
            /// Stands in for a converter whose rule changes, prompting the property to convert the
            /// source again.
            /// </summary>
            public void RaiseChanged() => Changed?.Invoke(this, EventArgs.Empty);
        }

        private class TextDecorator : ValuePropertyDecoratorBase<int>
        {
            public TextDecorator(IValueProperty<int> decorated) : base(decorated) { }
            public override Color Color => new Color(255, 255, 0, 0);
        }

        [Fact]
        public void ConverterCallbackAndSwapReachTheSource()
        {
            var source = new ObservableValue<int>(3);
            var converter = new DoublingConverter();
            var callbacks = 0;
            // The callback counts writes that actually change the source.
            var property = new ValueProperty<int>(source, null, converter: converter, valueChangedCallback: () => callbacks++);
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            Assert.Equal(6, property.Value);
            property.Value = 10;
            // 11 / 2 gives 5, which the source already holds, so neither the callback nor a Value
            // notification fires.
            property.Value = 11;
            Assert.Equal(5, source.Value);
            Assert.Equal(1, callbacks);

            converter.RaiseChanged();
            // Replacing the source re-reads through the converter: 7 × 2 = 14.
            property.ObservableValue = new ObservableValue<int>(7);
            Assert.Equal(14, property.Value);
            // The three notifications come from the first write, the converter change and the
            // source swap.
            Assert.Equal(new[] { "Value", "Value", "Value" }, changed);
        }

        [Fact]
        public void ReadOnlySourceIsForwardedAndRefusesWrites()
        {
            var source = new ObservableValue<int>(3);
            var property = new ValueProperty<int>(source, null);
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            source.IsReadOnly = true;

            // The source's read-only change is forwarded as IsAvailable first, then IsReadOnly.
            Assert.Equal(new[] { "IsAvailable", "IsReadOnly" }, changed);
            Assert.False(property.IsAvailable);
            // A read-only source makes the property refuse writes too.
            Assert.Throws<InvalidOperationException>(() => property.Value = 1);
        }

        [Fact]
        public void DecoratorPassesValueAndNotificationsThrough()
        {
            var property = new ValueProperty<int>(new ObservableValue<int>(1), null);
            var decorator = new TextDecorator(property);
            object sender = null;
            decorator.PropertyChanged += (s, e) => sender = s;

            decorator.Value = 4;

            Assert.Equal(4, property.Value);
            // Notifications reach the decorator's listeners with the decorator, not the inner
            // property, as sender.
            Assert.Same(decorator, sender);
            Assert.Equal(new Color(255, 255, 0, 0), decorator.Color);
            // After disposal the decorator no longer forwards changes from the inner property.
            decorator.Dispose();
            sender = null;
            property.Value = 5;
            Assert.Null(sender);
        }

        [Fact]
        public void ReadOnlyListPropertyFollowsItsList()
        {
            var list = new ObservableList<string> { "a" };
            var property = new ReadOnlyListProperty<string>(list, null);
            var changed = new List<string>();
            property.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Adding to the list raises a single Items notification, and the property's items
            // follow the list.
            list.Add("b");

            Assert.Equal(new[] { "Items" }, changed);
            Assert.Equal(new[] { "a", "b" }, property.Items);
            Assert.False(property.IsReadOnly);
        }
    }
}
