/*
 * A numeric property copied from an existing one, whose writes go to a supplied setter delegate
 * instead of the normal store. An option makes the value writable whatever the base read-only rule
 * says.
 */
using System;
using BaseUtil.Net.Extensions;

namespace BaseUtil.Net.Value.Presentation
{
    internal class DelegatedNumericProperty<T> : NumericProperty<T> where T : IComparable
    {
        private readonly Action<T> _delegatedSetter;
        private readonly bool _overrideBoundedValueReadonly;

        public DelegatedNumericProperty(NumericProperty<T> numericProperty, Action<T> delegatedSetter, bool overrideBoundedValueReadonly) : base(numericProperty)
        {
            if (delegatedSetter == null) throw new ArgumentNullException($"Invalid {nameof(delegatedSetter)}");

            _delegatedSetter = delegatedSetter;
            _overrideBoundedValueReadonly = overrideBoundedValueReadonly;
        }

        /// <summary>
        /// When the override flag is set, the value counts as writable even if the base rule would
        /// report it read-only.
        /// </summary>
        protected override bool IsValueReadOnly()
        {
            if (_overrideBoundedValueReadonly)
                return false;

            return base.IsValueReadOnly();
        }

        /// <summary>
        /// Logging is switched off while the hooks and the delegate run and is restored only if it
        /// had been on. A single LogSetValue entry then records the write.
        /// </summary>
        protected override void InternalSetValue(T value)
        {
            bool activateLog = this.Logger.IsEnabled;
            DeactivateLog();
            DebugInformation.Hook?.PreHook(value, DebugInformation);
            _delegatedSetter(value);
            DebugInformation.Hook?.PostHook(value, DebugInformation);
            if (activateLog)
                ActivateLog();

            this.LogSetValue(value);
        }
    }
}
