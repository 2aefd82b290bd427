/*
 * A value that can be read, written unless read-only, carries a unit and reports its changes.
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value
{
    public interface IObservableValue<T> : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after PropertyChanged("Value") when the value changes.
        /// </summary>
        event EventHandler ValueChanged;

        T Value { get; set; }

        bool IsReadOnly { get; }

        UnitType Unit { get; }
    }
}
