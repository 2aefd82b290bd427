/*
 * Runs an action, with the sender as argument, each time a source raises PropertyChanged for one
 * property name; disposing stops it.
 */
using System;
using System.ComponentModel;

namespace BaseUtil.Net.Utilities
{
    public class PropertyChangeActionTrigger : IDisposable
    {
        #region Fields

        private INotifyPropertyChanged _source;
        private readonly string _propertyName;
        private readonly Action<object> _action;

        #endregion

        #region Construction

        public PropertyChangeActionTrigger(INotifyPropertyChanged source, string propertyName, Action<object> action)
        {
            // Source and action are required; the property name is not checked and may be null.
            _source = source ?? throw new ArgumentNullException(nameof(source));
            _propertyName = propertyName;
            _action = action ?? throw new ArgumentNullException(nameof(action));
            // The source's event keeps this trigger reachable until Dispose unhooks it.
            _source.PropertyChanged += OnSourcePropertyChanged;
        }

        #endregion

        #region Functions

        public void Dispose()
        {
            // Clearing _source makes a second Dispose return here instead of unhooking again.
            if (_source == null) return;
            _source.PropertyChanged -= OnSourcePropertyChanged;
            _source = null;
        }

        private void OnSourcePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only an exact, case-sensitive name match runs the action; the action gets the
            // event's sender, not the stored source.
            if (e.PropertyName == _propertyName) _action(sender);
        }

        #endregion
    }
}
