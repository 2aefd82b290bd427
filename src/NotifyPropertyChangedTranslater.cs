/*
 * Turns an object's PropertyChanged notifications into calls of a handler that receives a property
 * name, renaming some names on the way. The constructor subscribes to the source at once.
 * AddTranslationRule pairs a source name with the name the handler should see. Each incoming event
 * is checked against every rule, and names with no rule pass through unchanged. Disposing removes
 * the subscription, so the handler stops being called.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace BaseUtil.Net.Value.Presentation
{
    internal class NotifyPropertyChangedTranslater : IDisposable
    {
        private readonly INotifyPropertyChanged _observableValue;
        private readonly List<Tuple<string, string>> _rules;
        private readonly PropertyChangedHander _handler;

        /// <summary>
        /// The source must not be null, because the constructor subscribes to its PropertyChanged
        /// event immediately. Rules can be added at any time after that and apply to later events.
        /// </summary>
        public NotifyPropertyChangedTranslater(INotifyPropertyChanged observableValue, PropertyChangedHander handler)
        {
            _observableValue = observableValue;
            _handler = handler;
            _rules = new List<Tuple<string, string>>();
            _observableValue.PropertyChanged += OnValuePropertyChanged;
        }

        private void UnregisterSource()
        {
            if (_observableValue != null) _observableValue.PropertyChanged -= OnValuePropertyChanged;
        }

        /// <summary>
        /// Duplicate source names are kept, so one source event can call the handler once per
        /// matching rule, in the order the rules were added.
        /// </summary>
        public void AddTranslationRule(string sourcePropertyName, string translatedPropertyName)
        {
            _rules.Add(Tuple.Create(sourcePropertyName, translatedPropertyName));
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                UnregisterSource();
            }
        }

        /// <summary>
        /// For example, with a rule ("Value", "Text"), a "Value" event calls the handler with
        /// "Text" only, and an "IsReadOnly" event calls it with "IsReadOnly".
        /// </summary>
        private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var behaviourFound = false;
            foreach (var rule in _rules)
            {
                if (rule.Item1 == e.PropertyName)
                {
                    behaviourFound = true;
                    _handler(rule.Item2);
                }
            }
            if (!behaviourFound)
            {
                _handler(e.PropertyName);
            }
        }

        public delegate void PropertyChangedHander(string propertyName);
    }
}
