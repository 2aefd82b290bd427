using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    public class NullChoiceProperty<T> : IChoiceProperty<T>
    {
        /// <summary>
        /// A shared instance per T, built with the default colour and UnitType.None.
        /// </summary>
        public static NullChoiceProperty<T> EmptyChoiceProperty = new NullChoiceProperty<T>();

        public IObservableReadOnlyList<T> AvailableValues => EmptyObservableList.Empty;
        public Color Color { get; }
        public bool IsAvailable => false;
        public bool IsEmpty => true;
        /// <summary>
        /// IsNull stays false while IsEmpty is true, so callers can tell this placeholder apart
        /// from a missing property.
        /// </summary>
        public bool IsNull => false;
        public bool IsReadOnly => true;
        public UnitType Unit { get; }
        public T Value { get => default(T); set => throw new InvalidOperationException("Should not change selection of an empty choice"); }
        public DebugInformation DebugInformation { get; set; }
        /// <summary>
        /// Handlers are discarded, which matches a value that can never change.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
        public NullChoiceProperty(Color color = new Color(), UnitType unit = UnitType.None)
        {
            Color = color;
            Unit = unit;
        }

        public void SelectFirst()
        {
            throw new InvalidOperationException("Should not change selection of an empty choice");
        }

        public void SelectLast()
        {
            throw new InvalidOperationException("Should not change selection of an empty choice");
        }

        public void SelectNext()
        {
            throw new InvalidOperationException("Should not change selection of an empty choice");
        }

        public void SelectPrevious()
        {
            throw new InvalidOperationException("Should not change selection of an empty choice");
        }

        private class EmptyObservableList : IObservableReadOnlyList<T>
        {
            public static EmptyObservableList Empty = new EmptyObservableList();
            /// <summary>
            /// Every index throws, since Count is 0.
            /// </summary>
            public T this[int index] { get { throw new IndexOutOfRangeException("Cannot access element of an empty list"); } }
            public int Count => 0;
            public event NotifyCollectionChangedEventHandler CollectionChanged { add { } remove { } }
            public IEnumerator<T> GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();
            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Enumerable.Empty<T>().GetEnumerator();
        }
    }
}
