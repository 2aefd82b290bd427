/*
 * Forwards an IValueProperty to a wrapped instance so that subclasses can override only the
 * members they change. Reads and writes of Value, Color and IsReadOnly pass straight through. The
 * wrapped property's PropertyChanged events are raised again with the decorator as sender.
 * Disposing only removes the event subscription and leaves the wrapped property alone.
 */
using System;
using System.ComponentModel;

namespace BaseUtil.Net.Value.Presentation
{
    public abstract class ValuePropertyDecoratorBase<T> : IValueProperty<T>, IDisposable
    {
        private readonly IValueProperty<T> _decoratedValueProperty;

        public virtual T Value
        {
            get { return _decoratedValueProperty.Value; }
            set { _decoratedValueProperty.Value = value;}
        }
        /// <summary>
        /// Color, Value and IsReadOnly are virtual and can be overridden, while IsAvailable always
        /// reflects the wrapped property.
        /// </summary>
        public virtual Color Color => _decoratedValueProperty.Color;
        public bool IsAvailable => _decoratedValueProperty.IsAvailable;

        public virtual bool IsReadOnly => _decoratedValueProperty.IsReadOnly;
        public event PropertyChangedEventHandler PropertyChanged;

        protected ValuePropertyDecoratorBase(IValueProperty<T> decoratedValueProperty)
        {
            _decoratedValueProperty = decoratedValueProperty;
            _decoratedValueProperty.PropertyChanged += OnDecoratedValuePropertyChanged;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _decoratedValueProperty.PropertyChanged -= OnDecoratedValuePropertyChanged;
            }
        }

        /// <summary>
        /// The event arguments are passed on unchanged, so bindings see the same property names as
        /// on the wrapped property. Subclasses can override this to filter or rename them.
        /// </summary>
        protected virtual void OnDecoratedValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
