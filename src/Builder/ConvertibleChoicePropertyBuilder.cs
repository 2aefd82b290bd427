/*
 * Extends the choice property builder with a converter from T2 to T1 and builds
 * ConvertibleChoiceProperty instead of ChoiceProperty. The chaining setters are redeclared with
 * new so that they return this derived type. Each one forwards to the base setter that stores the
 * value. BuildResult requires both a source and a converter. It logs creation details that include
 * the converter before it creates the property. The property is built with the colour, read-only
 * flag and debug information, together with the source, the lock, the converter, the owner name,
 * the external read-only flag, the change callback, the source ownership and the logger.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using BaseUtil.Net.Value.Builder;

namespace BaseUtil.Net.Value.Presentation.Builder
{
    public class ConvertibleChoicePropertyBuilder<T1,T2>: ChoicePropertyBuilder<T1>
    {
        private IConverter<T2, T1> _converter;

        public ConvertibleChoicePropertyBuilder([CallerMemberName] string ownerName = null) : base (ownerName)
        {
        }

        /// <summary>
        /// These methods hide the base methods rather than override them. A call through a
        /// ChoicePropertyBuilder&lt;T1&gt; reference therefore runs the base version and returns
        /// the base type.
        /// </summary>
        public new ConvertibleChoicePropertyBuilder<T1, T2> Reset()
        {
            base.Reset();
            return this;
        }

        public new ConvertibleChoicePropertyBuilder<T1, T2> SetSourceValue(IChoiceValue<T1> value)
        {
            base.SetSourceValue(value);
            return this;
        }

        /// <summary>
        /// Forwards to the base SetReadOnly, so a chain can set read-only state and still have the
        /// derived type returned.
        /// </summary>
        public ConvertibleChoicePropertyBuilder<T1, T2> SetReadonly(bool readOnly)
        {
            SetReadOnly(readOnly);
            return this;
        }

        public new ConvertibleChoicePropertyBuilder<T1, T2> SetExternalReadOnly(IObservableValue<bool> externalReadOnly)
        {
            base.SetExternalReadOnly(externalReadOnly);
            return this;
        }

        public new ConvertibleChoicePropertyBuilder<T1, T2> SetColor(Color color)
        {
            base.SetColor(color);
            return this;
        }

        public ConvertibleChoicePropertyBuilder<T1, T2> SetConverter(IConverter<T2, T1> converter)
        {
            // Once set, the converter stays in place across Reset, because Reset only clears the
            // base settings.
            if (converter == null) throw new ArgumentNullException($"The converter : \"{nameof(converter)}\" has to be non null.");

            _converter = converter;
            return this;
        }

        /// <summary>
        /// Like the base version, it builds the debug information once to obtain the id, then
        /// builds it again in the id overload.
        /// </summary>
        public new ConvertibleChoiceProperty<T1, T2> BuildResult(string debugName = null)
        {
            var debugInformation = _diagnosticBuilder.Build(debugName);
            return BuildResult(debugInformation.UniqueID, debugInformation.DebugName);
        }

        public new ConvertibleChoiceProperty<T1, T2> BuildResult(int uniqueId, string debugName = null)
        {
            var debugInformation = _diagnosticBuilder.Build(uniqueId, debugName);
            if (IsSourceNull)
            {
                throw new NotSupportedException($"Value :  {nameof(ChoiceValue)}  has to be non null.");
            }
            // The source is checked before the converter, so a builder missing both reports the
            // missing source.
            if(_converter == null) throw new ArgumentNullException($"Converter : \"{nameof(_converter)}\" has to be non null.");
            if (NumericHelper.IsNumeric(typeof(T1)))
            {
                _logHandlerBuilder.LogWarning("Should not use ConvertibleChoicePropertyBuilder for numeric type. You should use a NumericPropertyBuilder for a numeric type or a ValueBuilder for anything else.", debugInformation, nameof(BuildResult));
            }
            // The creation details are built and logged before the property exists, so they
            // describe the settings in use at this build.
            _logHandlerBuilder.Log(BuildCreationDetails(debugInformation));
            var property = new ConvertibleChoiceProperty<T1, T2>(ChoiceValue, NotificationLock, _converter, OwnerName, ExternalReadOnly, _basePropertyBuilder.ValueChangedCallback)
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
        /// Repeats the base report and adds a converter line. Calls made inside this class resolve
        /// to this version.
        /// </summary>
        protected string BuildCreationDetails(DebugInformation debugInformation)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(_logHandlerBuilder.GetLogPrefix(nameof(BuildResult)));
            DiagnosticBuilder.AppendCreationalDetails(stringBuilder, debugInformation);
            _basePropertyBuilder.AppendCreationDetails(stringBuilder);
            stringBuilder.AppendLine($"Value is :  \"{ChoiceValue}\"");
            stringBuilder.AppendLine($"NotificationLock : \"{NotificationLock}\"");
            stringBuilder.AppendLine($"Converter is : \"{_converter}\"");
            return stringBuilder.ToString();
        }
    }
}
