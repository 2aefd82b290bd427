/*
 * Fluent builder for ChoiceProperty. Each setter stores one setting and returns the builder for
 * chaining. Colour, read-only state, change callback and source ownership live in a
 * BasePropertyBuilder. Id generation, owner name and diagnostic hook are delegated to a
 * DiagnosticBuilder. BuildResult checks that a source choice value was given, warns for numeric
 * element types, creates debug information and copies all stored settings onto a new
 * ChoiceProperty. The builder keeps its settings after a build until Reset is called.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using BaseUtil.Net.Id;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class ChoicePropertyBuilder<T>
    {
        /// <summary>
        /// These fields are protected so that derived builders, such as the convertible one, can
        /// pass the same source and external read-only flag to their own property types.
        /// </summary>
        protected IObservableValue<bool> ExternalReadOnly;
        protected IChoiceValue<T> ChoiceValue;
        internal readonly DiagnosticBuilder _diagnosticBuilder;
        internal readonly BasePropertyBuilder _basePropertyBuilder;
        internal LogHandlerBuilder _logHandlerBuilder;
        public bool IsSourceNull => ChoiceValue == null;
        /// <summary>
        /// LogHandler, IdGenerator, OwnerName and DiagnosticHook only forward to the inner helper
        /// builders and hold no state of their own.
        /// </summary>
        public Action<string> LogHandler { get { return _logHandlerBuilder.LogHandler; } set { _logHandlerBuilder.LogHandler = value; } }
        public INotificationLock NotificationLock { get; set; }
        public IIdGenerator<int> IdGenerator { get { return _diagnosticBuilder.IdGenerator; } set { _diagnosticBuilder.IdGenerator = value; } }
        public string OwnerName { get { return _diagnosticBuilder.OwnerName; } set { _diagnosticBuilder.OwnerName = value; } }
        public IDiagnosticHook DiagnosticHook { get { return _diagnosticBuilder.DiagnosticHook; } set { _diagnosticBuilder.DiagnosticHook = value; } }
        public ILogger Logger { get; set; }

        /// <summary>
        /// ownerName defaults to the name of the calling member and becomes the DiagnosticBuilder's
        /// owner name.
        /// </summary>
        public ChoicePropertyBuilder([CallerMemberName] string ownerName = null)
        {
            _diagnosticBuilder = new DiagnosticBuilder() {OwnerName = ownerName};
            _basePropertyBuilder = new BasePropertyBuilder();
            _logHandlerBuilder = new LogHandlerBuilder(typeof(ChoicePropertyBuilder<T>));
            InternalReset();
        }

        /// <summary>
        /// Clears the base settings, the source and the external read-only flag. Diagnostic
        /// settings, NotificationLock and Logger stay as they were.
        /// </summary>
        public ChoicePropertyBuilder<T> Reset()
        {
            _basePropertyBuilder.Reset();
            ChoiceValue = null;
            ExternalReadOnly = null;
            return this;
        }

        public ChoicePropertyBuilder<T> SetSourceValue(IChoiceValue<T> value)
        {
            // A null source is rejected here, and BuildResult rejects a build if no source was
            // ever set.
            if (value == null) throw new ArgumentNullException($"Value : {nameof(value)}  has to be non null.");

            ChoiceValue = value;
            return this;
        }

        public ChoicePropertyBuilder<T> SetReadOnly(bool readOnly)
        {
            _basePropertyBuilder.IsReadOnly = readOnly;
            return this;
        }

        public ChoicePropertyBuilder<T> SetExternalReadOnly(IObservableValue<bool> externalReadOnly)
        {
            ExternalReadOnly = externalReadOnly;
            return this;
        }

        public ChoicePropertyBuilder<T> SetColor(Color color)
        {
            _basePropertyBuilder.Color = color;
            return this;
        }

        public ChoicePropertyBuilder<T> SetValueChangedCallback(Action valueChangedCallback)
        {
            _basePropertyBuilder.ValueChangedCallback = valueChangedCallback;
            return this;
        }

        public ChoicePropertyBuilder<T> SetSourceOwnership(bool sourceOwnership)
        {
            _basePropertyBuilder.SourceOwnership = sourceOwnership;
            return this;
        }

        /// <summary>
        /// Builds the debug information once to obtain a unique id and a debug name, then calls the
        /// id overload, which builds it again with that id.
        /// </summary>
        public ChoiceProperty<T> BuildResult(string debugName = null)
        {
            var debugInformation = _diagnosticBuilder.Build(debugName);
            return BuildResult(debugInformation.UniqueID, debugInformation.DebugName);
        }

        public ChoiceProperty<T> BuildResult(int uniqueId, string debugName = null)
        {
            var debugInformation = _diagnosticBuilder.Build(uniqueId, debugName);
            if (IsSourceNull)
            {
                throw new NotSupportedException($"Value :  {nameof(ChoiceValue)}  has to be non null.");
            }
            // A numeric element type only produces a logged warning, and the property is still
            // built.
            if (NumericHelper.IsNumeric(typeof(T)))
            {
                _logHandlerBuilder.LogWarning("Should not use ConvertibleChoicePropertyBuilder for numeric type. You should use a NumericPropertyBuilder for a numeric type or a ValueBuilder for anything else.", debugInformation, nameof(BuildResult));
            }
            // When no Logger was set, the property gets NoLogger.Instance(), so it never receives
            // a null logger from this builder.
            var property = new ChoiceProperty<T>(ChoiceValue, NotificationLock, OwnerName, ExternalReadOnly, _basePropertyBuilder.ValueChangedCallback)
            {
                Color = _basePropertyBuilder.Color,
                IsReadOnly = _basePropertyBuilder.IsReadOnly,
                DebugInformation = debugInformation,
                IsSourceOwner = _basePropertyBuilder.SourceOwnership,
                Logger = Logger ?? NoLogger.Instance()
            };
            return property;
        }

        /// <summary>
        /// Produces a multi-line text: a log prefix, the diagnostic details, colour and read-only
        /// state, then the source and the notification lock as strings.
        /// </summary>
        protected virtual string BuildCreationDetails(DebugInformation debugInformation)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(_logHandlerBuilder.GetLogPrefix(nameof(BuildResult)));
            DiagnosticBuilder.AppendCreationalDetails(stringBuilder, debugInformation);
            _basePropertyBuilder.AppendCreationDetails(stringBuilder);
            stringBuilder.AppendLine($"Value is :  \"{ChoiceValue}\"");
            stringBuilder.AppendLine($"NotificationLock : \"{NotificationLock}\"");
            return stringBuilder.ToString();
        }

        private void InternalReset()
        {
            Reset();
        }
    }
}
