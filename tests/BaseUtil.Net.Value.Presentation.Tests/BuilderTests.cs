/*
 * Jobs 12 and 13: each builder's settings reaching what it builds, the pools handing out their own
 * builders, and logging and diagnostic hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Id;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation.Builder;
using Xunit;

namespace BaseUtil.Net.Value.Presentation.Tests
{
    public class BuilderTests
    {
        /// <summary>
        /// Records each call as "pre" or "post" plus the value and debug name. The tests use this
        /// to check the order of calls and whether the property or its inner value made them.
        /// </summary>
        private class RecordingHook : IDiagnosticHook
        {
            public readonly List<string> Calls = new List<string>();
            public void PreHook(object value, DebugInformation debugInformation) => Calls.Add($"pre {value} {debugInformation.DebugName}");
            public void PostHook(object value, DebugInformation debugInformation) => Calls.Add($"post {value} {debugInformation.DebugName}");
        }

        /// <summary>
        /// Keeps every message it is given, whatever IsEnabled says, so the message count shows
        /// when the property itself chose to log.
        /// </summary>
        private class RecordingLogger : ILogger
        {
            public readonly List<string> Messages = new List<string>();
            public bool IsEnabled { get; private set; }
            public void Log(string message) => Messages.Add(message);
            public void ActivateLog() => IsEnabled = true;
            public void DeactivateLog() => IsEnabled = false;
        }

        /// <summary>
        /// An identity converter, just enough to satisfy the converter requirement of the
        /// convertible builder.
        /// </summary>
        private class Unchanged : IConverter<string, string>
        {
            public string Convert(string value) => value;
            public string ConvertBack(string value) => value;
        }

        /// <summary>
        /// Every id is 42, which makes UniqueID predictable in the assertions.
        /// </summary>
        private class FixedIds : IIdGenerator<int>
        {
            public int GetNext() => 42;
        }

        [Fact]
        public void LocalValuePropertyBuilderSettingsReachTheProperty()
        {
            var changes = new List<string>();
            var color = new Color(255, 0, 128, 0);
            // "Screen" is passed to the constructor and is checked below as the OwnerName.
            var property = new LocalValuePropertyBuilder<string>("Screen") { IdGenerator = new FixedIds() }
                .SetValue("a").SetColor(color).SetCallback((oldValue, newValue) => changes.Add(oldValue + ">" + newValue))
                .BuildResult("Name");

            // The single write from "a" to "b" produces the one callback entry "a>b".
            property.Value = "b";

            Assert.Equal(color, property.Color);
            Assert.Equal(new[] { "a>b" }, changes);
            // The property owns its source here even though SetSourceOwnership was never called.
            Assert.True(property.IsSourceOwner);
            Assert.Equal(42, property.DebugInformation.UniqueID);
            Assert.Equal("Screen", property.DebugInformation.OwnerName);
            // The inner observable value gets the property's debug name with
            // "_LocalObservableValue" appended.
            Assert.Equal("Name_LocalObservableValue", ((ObservableValue<string>)property.ObservableValue).DebugInformation.DebugName);
            Assert.True(new LocalValuePropertyBuilder<string>().SetReadOnly(true).BuildResult().IsReadOnly);
        }

        [Fact]
        public void ChoicePropertyBuilderSettingsReachTheProperty()
        {
            // Only the ChoiceValue of this local property is kept, to serve as the source for the
            // pooled builder.
            var choiceValue = new LocalChoicePropertyBuilder<string>().SetAvailableItems(new[] { "a", "b" }.AsEnumerable()).BuildResult().ChoiceValue;
            var callbacks = 0;
            var builder = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<string>()
                .SetSourceValue(choiceValue).SetColor(new Color(1, 2, 3, 4)).SetValueChangedCallback(() => callbacks++).SetSourceOwnership(true);

            var property = builder.BuildResult("Choice");
            // One change of selection gives exactly one callback.
            property.Value = "b";

            Assert.Equal(new Color(1, 2, 3, 4), property.Color);
            Assert.Equal(1, callbacks);
            Assert.True(property.IsSourceOwner);
            Assert.Equal("Choice", property.DebugInformation.DebugName);
            // Reset clears the source, so building again fails the source check.
            Assert.Throws<NotSupportedException>(() => builder.Reset().BuildResult());
            // Two calls to the pool give two distinct builders.
            Assert.NotSame(PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<string>(), PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<string>());
        }

        [Fact]
        public void ConvertibleChoicePropertyBuilderRequiresConverterAndPassesSettings()
        {
            var choiceValue = new LocalChoicePropertyBuilder<string>().SetAvailableItems(new[] { "a", "b" }.AsEnumerable()).BuildResult().ChoiceValue;
            var builder = new ConvertibleChoicePropertyBuilder<string, string>().SetSourceValue(choiceValue).SetColor(new Color(9, 9, 9, 9)).SetReadonly(true);

            // With no converter set, the build fails with ArgumentNullException.
            Assert.Throws<ArgumentNullException>(() => builder.BuildResult());
            // An empty item list is refused as soon as it is set, before any build.
            Assert.Throws<ArgumentException>(() => new LocalChoicePropertyBuilder<string>().SetAvailableItems(new string[0].AsEnumerable()));

            var callbacks = 0;
            // SetReadonly(false) undoes the earlier true, so the write below is allowed.
            builder.SetReadonly(false).SetValueChangedCallback(() => callbacks++).SetSourceOwnership(true);
            var property = builder.SetConverter(new Unchanged()).BuildResult();
            property.Value = "b";
            Assert.Equal(1, callbacks);
            Assert.True(property.IsSourceOwner);
        }

        [Fact]
        public void NumericBuilderLogsCreationAndHooksRunAroundWrites()
        {
            var log = new List<string>();
            var hook = new RecordingHook();
            var logger = new RecordingLogger();
            // LogHandler receives the builder's creation details. Logger receives the property's
            // own messages, but only while it is activated.
            var property = new LocalNumericPropertyBuilder<int> { LogHandler = log.Add, DiagnosticHook = hook, Logger = logger }
                .SetValue(5).SetBoundary(0, 100).SetResolution(1).SetColor(new Color(255, 0, 0, 255))
                .AddUnitParameters(Unit.UnitType.None, new[] { 1, 5 }, 5, 0)
                .BuildResult("Gain");

            // The default delta of 1 steps the value 5 by the chosen increment 5, to 10. This is
            // the first write the hooks see.
            property.IncrementValue();
            // "Audio" later appears in the logged message, while the hooks keep reporting the
            // debug name "Gain".
            property.UpdateDebugInformation("Audio");
            property.ActivateLog();
            property.Value = 20;
            // Only the write of 20 happens while the logger is active, which is why there is a
            // single message containing "(20)".
            property.DeactivateLog();
            property.Value = 30;

            Assert.Contains(log, message => message.Contains("NumericPropertyBuilder") && message.Contains("Gain") && message.Contains("#FF0000FF"));
            // This keeps only the property's own hook calls. Each of the three writes is wrapped
            // in a pre and post pair.
            Assert.Equal(new[] { "pre 10 Gain", "post 10 Gain", "pre 20 Gain", "post 20 Gain", "pre 30 Gain", "post 30 Gain" }, hook.Calls.Where(c => c.EndsWith(" Gain")));
            // The first four calls show the nesting: the property's pre hook, then the inner
            // value's pre and post, then the property's post.
            Assert.Equal(new[] { "pre 10 Gain", "pre 10 Gain_LocalObservableValue", "post 10 Gain_LocalObservableValue", "post 10 Gain" }, hook.Calls.Take(4));
            Assert.Single(logger.Messages);
            Assert.Contains("(20)", logger.Messages[0]);
            Assert.Contains("Audio", logger.Messages[0]);
            Assert.Equal(new Color(255, 0, 0, 255), property.Color);
        }

        [Fact]
        public void ObservableValueHookAndLogHandlerSeeDelegatedWriteFailure()
        {
            var log = new List<string>();
            var hook = new RecordingHook();
            var builder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<int>();
            builder.DiagnosticHook = hook;
            builder.LogHandler = log.Add;
            // The write delegate throws, so a write fails inside the observable value itself.
            var value = builder.SetValue(new DelegatedValueAccessor<int>(() => 0, v => throw new InvalidOperationException("refused"))).BuildResult("Broken");

            Assert.Throws<InvalidOperationException>(() => value.Value = 1);

            // Only the pre hook ran, because the exception skipped the post hook. The log handler
            // got exactly one message, carrying the error text.
            Assert.Equal(new[] { "pre 1 Broken" }, hook.Calls);
            Assert.Contains("refused", log.Single());
        }
    }
}
