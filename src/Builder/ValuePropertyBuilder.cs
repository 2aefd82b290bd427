/*
 * Fluent builder for ValueProperty, in the manner of ChoicePropertyBuilder: colour, read-only flag,
 * change callback and source ownership live in a BasePropertyBuilder, ids, owner name and hook in a
 * DiagnosticBuilder. BuildResult checks that a source value was given, logs the creation details
 * through LogHandler and copies the settings onto a new ValueProperty. The settings stay until
 * Reset.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using BaseUtil.Net.Id;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class ValuePropertyBuilder<T>
    {
        #region Fields

        /// <summary>
        /// Holds the id generator, owner name and hook. The IdGenerator, OwnerName and
        /// DiagnosticHook properties read and write straight through to it.
        /// </summary>
        private readonly DiagnosticBuilder _diagnosticBuilder;
        private readonly BasePropertyBuilder _basePropertyBuilder;
        private readonly LogHandlerBuilder _logHandlerBuilder;
        /// <summary>
        /// This is the only setting BuildResult insists on. It is null until SetSourceValue and
        /// null again after Reset, so building in either state throws NotSupportedException.
        /// </summary>
        private IObservableValue<T> _sourceValue;

        #endregion

        #region Properties

        /// <summary>
        /// Receives the creation details text that BuildResult produces, through
        /// _logHandlerBuilder.
        /// </summary>
        public Action<string> LogHandler { get { return _logHandlerBuilder.LogHandler; } set { _logHandlerBuilder.LogHandler = value; } }
        /// <summary>
        /// Kept only here and handed to the ValueProperty constructor as it is, null included.
        /// </summary>
        public INotificationLock NotificationLock { get; set; }
        public IIdGenerator<int> IdGenerator { get { return _diagnosticBuilder.IdGenerator; } set { _diagnosticBuilder.IdGenerator = value; } }
        public string OwnerName { get { return _diagnosticBuilder.OwnerName; } set { _diagnosticBuilder.OwnerName = value; } }
        public IDiagnosticHook DiagnosticHook { get { return _diagnosticBuilder.DiagnosticHook; } set { _diagnosticBuilder.DiagnosticHook = value; } }
        /// <summary>
        /// When this is left null, BuildResult gives the property NoLogger.Instance() instead.
        /// </summary>
        public ILogger Logger { get; set; }

        #endregion

        #region Construction

        /// <summary>
        /// Because of [CallerMemberName], a builder created inside a method Foo records "Foo" as
        /// OwnerName when no argument is given. An explicit argument, null included, replaces it.
        /// </summary>
        public ValuePropertyBuilder([CallerMemberName] string ownerName = null)
        {
            _diagnosticBuilder = new DiagnosticBuilder() { OwnerName = ownerName };
            _basePropertyBuilder = new BasePropertyBuilder();
            // The builder's own closed generic type is handed to the log handler builder.
            _logHandlerBuilder = new LogHandlerBuilder(typeof(ValuePropertyBuilder<T>));
        }

        #endregion

        #region Functions

        /// <summary>
        /// Clears the base settings and the source; diagnostic settings, lock and logger stay.
        /// </summary>
        public ValuePropertyBuilder<T> Reset()
        {
            _basePropertyBuilder.Reset();
            _sourceValue = null;
            return this;
        }

        public ValuePropertyBuilder<T> SetSourceValue(IObservableValue<T> value)
        {
            // Null is refused here, at once, so a missing source at build time can only mean it
            // was never set or was cleared by Reset.
            _sourceValue = value ?? throw new ArgumentNullException($"Value : {nameof(value)}  has to be non null.");
            return this;
        }

        public ValuePropertyBuilder<T> SetReadOnly(bool readOnly)
        {
            _basePropertyBuilder.IsReadOnly = readOnly;
            return this;
        }

        public ValuePropertyBuilder<T> SetColor(Color color)
        {
            _basePropertyBuilder.Color = color;
            return this;
        }

        public ValuePropertyBuilder<T> SetSourceOwnership(bool sourceOwnership)
        {
            _basePropertyBuilder.SourceOwnership = sourceOwnership;
            return this;
        }

        /// <summary>
        /// _diagnosticBuilder produces the id and debug name. The overload below then builds the
        /// diagnostics again with that id.
        /// </summary>
        public ValueProperty<T> BuildResult(string debugName = null)
        {
            var debugInformation = _diagnosticBuilder.Build(debugName);
            return BuildResult(debugInformation.UniqueID, debugInformation.DebugName);
        }

        public ValueProperty<T> BuildResult(int uniqueId, string debugName = null)
        {
            var debugInformation = _diagnosticBuilder.Build(uniqueId, debugName);
            // This check runs after the diagnostics are built, so with no source the diagnostic
            // builder has already been called when the exception is thrown.
            if (_sourceValue == null) throw new NotSupportedException($"Value :  {nameof(_sourceValue)}  has to be non null.");
            // The creation details are logged before the property is constructed, so they are
            // written even if the constructor throws.
            _logHandlerBuilder.Log(BuildCreationDetails(debugInformation));
            // The value-changed callback goes through the constructor, and the other settings
            // through the initializer, which runs after the constructor body.
            return new ValueProperty<T>(_sourceValue, NotificationLock, OwnerName, valueChangedCallback: _basePropertyBuilder.ValueChangedCallback)
            {
                Color = _basePropertyBuilder.Color,
                IsReadOnly = _basePropertyBuilder.IsReadOnly,
                DebugInformation = debugInformation,
                IsSourceOwner = _basePropertyBuilder.SourceOwnership,
                Logger = Logger ?? NoLogger.Instance()
            };
        }

        /// <summary>
        /// Builds one multi-line entry in this order: a prefix naming BuildResult, the diagnostic
        /// details, the base settings, then the source and the lock, each through its ToString.
        /// </summary>
        private string BuildCreationDetails(DebugInformation debugInformation)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(_logHandlerBuilder.GetLogPrefix(nameof(BuildResult)));
            DiagnosticBuilder.AppendCreationalDetails(stringBuilder, debugInformation);
            _basePropertyBuilder.AppendCreationDetails(stringBuilder);
            // A null NotificationLock is interpolated as an empty string, giving empty quotes in
            // the log.
            stringBuilder.AppendLine($"Value is :  \"{_sourceValue}\"");
            stringBuilder.AppendLine($"NotificationLock : \"{NotificationLock}\"");
            return stringBuilder.ToString();
        }

        #endregion
    }
}
