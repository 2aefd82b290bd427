/*
 * Base for UI-bound properties. It keeps read-only, availability and colour state and raises
 * PropertyChanged through a lockable notifier that a notification lock governs. A subclass
 * supplies its value's read-only state and attaches a source through RegisterToPropertyChanged. A
 * translator then maps the source's IsReadOnly onto IsAvailable and IsReadOnly. An optional
 * external read-only flag feeds the same two notifications. Each instance gets a debug identity,
 * which is used to log value writes when a logger is enabled and a namespace is set.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Lock;
using JetBrains.Annotations;

namespace BaseUtil.Net.Value.Presentation
{
	public abstract class PresenterProperty : IPresenterProperty
	{
        #region attributes
        private static readonly PropertyChangedEventArgs ValuePropertyChangedEventArgs = new PropertyChangedEventArgs("Value");
        private static readonly PropertyChangedEventArgs ReadOnlyPropertyChangedEventArgs = new PropertyChangedEventArgs("IsReadOnly");
        private static readonly PropertyChangedEventArgs UnitPropertyChangedEventArgs = new PropertyChangedEventArgs("Unit");
        /// <summary>
        /// Translator for the currently registered source; unregistering disposes it and clears the
        /// field.
        /// </summary>
        private NotifyPropertyChangedTranslater _propertyChangedTranslater;
		/// <summary>
		/// Holds the subscribers and does the raising; every PropertyChanged notification goes
		/// through it.
		/// </summary>
		private readonly PropertyChangedLockable _lockable;
		/// <summary>
		/// The property's own flag. IsAvailable and IsReadOnly both write it, with opposite
		/// meaning.
		/// </summary>
		private bool _isReadOnly = false;
		private Color _color = new Color();
		private readonly IObservableValue<bool> _externalReadOnly;
        #endregion

        #region abstract
        protected abstract bool IsValueReadOnly();
        #endregion

        #region implement IPresenterProperty
        // Lockable propertychanged based implementation
        public virtual event PropertyChangedEventHandler PropertyChanged
		{
			// Handlers are kept on the lockable, so when they run is governed by its notification
			// lock.
			add { _lockable.PropertyChanged += value; }
			remove { _lockable.PropertyChanged -= value; }
		}

		public virtual Color Color
		{
			get
			{
				return _color;
			}
			set
			{
				SetProperty(ref _color, value);
			}
		}

		public virtual DebugInformation DebugInformation { get; set; }

		internal virtual INotificationLock NotificationLock => _lockable.NotificationLock;
		#endregion

		#region implement IReadOnlyPresenterProperty
		public virtual bool IsAvailable
		{
			get
			{
				// Shares _isReadOnly with IsReadOnly, so setting IsAvailable to true clears the
				// own read-only flag. Example: a false flag, a writable value and no set external
				// flag give IsAvailable true.
				return !_isReadOnly && !IsValueReadOnly() && !IsExternalReadOnly;
			}
			set
			{
				SetProperty(ref _isReadOnly, !value);
			}
		}

		public virtual bool IsReadOnly
		{
			get
			{
				// True if any of three holds: the own flag, the value's read-only state, or a set
				// external flag.
				return (_isReadOnly || IsValueReadOnly()) || IsExternalReadOnly;
			}
			set
			{
				// Sets only the own flag; the other two are still combined on read, so setting
				// false need not make IsReadOnly false.
				SetProperty(ref _isReadOnly, value);
			}
		}
        #endregion

        private bool IsExternalReadOnly => _externalReadOnly != null && _externalReadOnly.Value;
        internal bool IsPropertyReadOnly => _isReadOnly;
        public ILogger Logger { get; set; }

#region constructors
        [UsedImplicitly]
        internal PresenterProperty()
        {
            Logger = BaseUtil.Net.Value.Presentation.Builder.NoLogger.Instance();
        }

        /// <summary>
        /// Copies the lock, owner name, own read-only flag, colour and external flag, but the
        /// constructor below gives the copy a new debug id.
        /// </summary>
        internal PresenterProperty(PresenterProperty otherPresenterProperty) :
            this(otherPresenterProperty.NotificationLock, otherPresenterProperty.DebugInformation.OwnerName,
                 otherPresenterProperty.IsPropertyReadOnly, otherPresenterProperty.Color, otherPresenterProperty._externalReadOnly)
        {
        }

		internal PresenterProperty(INotificationLock notificationLock,
			[CallerMemberName] string callerName = null,
            bool isReadOnly=false,
            Color color=new Color(), 
			IObservableValue<bool> externalReadOnly = null)
		{
            // Takes the next id from the shared generator; the caller name defaults to the member
            // that created the property.
            DebugInformation = new DebugInformation(ValueIDGeneratorSingleton.Instance.GetNext(), callerName);
            _lockable = new PropertyChangedLockable(this, notificationLock);
			_isReadOnly = isReadOnly;
			_externalReadOnly = externalReadOnly;
		    // Goes through the setter, so a non-default colour raises a Color notification during
		    // construction.
		    Color = color;
		    Logger = BaseUtil.Net.Value.Presentation.Builder.NoLogger.Instance();
            RegisterExternalReadOnly();
		}
#endregion

		public void Dispose()
		{
			Dispose(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnregisterFromPropertyChanged();
			}
		}

        /// <summary>
        /// Uses object.Equals, so an equal value raises nothing. IsReadOnly and IsAvailable are
        /// raised as a pair whichever one is set, because both read _isReadOnly.
        /// </summary>
        protected virtual void SetProperty<T>(ref T currentValue, T newValue, [CallerMemberName] string propertyName = null)
		{
			if (Equals(currentValue, newValue))
				return;
			currentValue = newValue;
			_lockable.RaisePropertyChanged(propertyName);
			if (propertyName == "IsReadOnly")
			{
				_lockable.RaisePropertyChanged("IsAvailable");
			}
			if (propertyName == "IsAvailable")
			{
				_lockable.RaisePropertyChanged("IsReadOnly");
			}
		}

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) => _lockable.RaisePropertyChanged(propertyName);

        protected virtual void RegisterToPropertyChanged<T>(IObservableValue<T> source)
		{
			if (source != null)
			{
				// Source notifications are forwarded to RaisePropertyChanged, with rules mapping
				// the source's IsReadOnly onto both IsAvailable and IsReadOnly.
				_propertyChangedTranslater = new NotifyPropertyChangedTranslater(source, RaisePropertyChanged);
				_propertyChangedTranslater.AddTranslationRule("IsReadOnly", "IsAvailable");
                _propertyChangedTranslater.AddTranslationRule("IsReadOnly", "IsReadOnly");
			}
			RegisterExternalReadOnly();
		}

		protected virtual void UnregisterFromPropertyChanged()
		{
		    _propertyChangedTranslater?.Dispose();
		    _propertyChangedTranslater = null;
			UnregisterExternalReadOnly();
		}

        private void RegisterExternalReadOnly()
        {
            if (_externalReadOnly != null)
            {
                // Removed first, so a repeated registration still leaves a single subscription.
                _externalReadOnly.ValueChanged -= OnExternalReadOnlyValueChanged;
                _externalReadOnly.ValueChanged += OnExternalReadOnlyValueChanged;
            }
        }

        private void UnregisterExternalReadOnly()
        {
            if (_externalReadOnly != null)
            {
                _externalReadOnly.ValueChanged -= OnExternalReadOnlyValueChanged;
            }
        }

        private void OnExternalReadOnlyValueChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged("IsAvailable");
            RaisePropertyChanged("IsReadOnly");
        }

        protected void LogSetValue<T>(T value)
        {
            // Skips null values, a disabled logger, and properties whose namespace was never set.
            if (value == null || !Logger.IsEnabled || IsFiltered()) return;
            Logger.Log(AppendLoggingNumericPropertyInfos(value.ToString()));
        }

        private bool IsFiltered()
        {
            return DebugInformation.NameSpace == null;
        }

        private string AppendLoggingNumericPropertyInfos(string value)
        {
            return $"[COMMAND] Setting value ({value}) in property ({DebugInformation.DebugName}) from namespace ({DebugInformation.NameSpace})\r\n";
        }

        /// <summary>
        /// A null namespace keeps the current one, but the owner name is always overwritten, by
        /// default with the calling member's name.
        /// </summary>
        public void UpdateDebugInformation(string nameSpace = null, [CallerMemberName] string ownerName = null)
        {
            if(nameSpace != null) DebugInformation.NameSpace = nameSpace;
            DebugInformation.OwnerName = ownerName;
        }

        public void ActivateLog()
        {
            Logger.ActivateLog();
        }

        public void DeactivateLog()
        {
            Logger.DeactivateLog();
        }
        #region Implement IValueChangedNotifier
        public virtual void NotifyValuePropertyChanged()
        {
            NotifyPropertyChanged(ValuePropertyChangedEventArgs);
        }

        public virtual void NotifyReadOnlyPropertyChanged()
        {
            NotifyPropertyChanged(ReadOnlyPropertyChangedEventArgs);
        }

        public virtual void NotifyUnitPropertyChanged()
        {
            NotifyPropertyChanged(UnitPropertyChangedEventArgs);
        }

        protected void NotifyPropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            _lockable.RaisePropertyChanged(propertyChangedEventArgs);
        }

        #endregion
    }
}
