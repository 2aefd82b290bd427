/*
 * A property a view binds to: its colour, whether it can be used and whether it can be written.
 */
using System.ComponentModel;

namespace BaseUtil.Net.Value.Presentation
{
    public interface IPresenterProperty : INotifyPropertyChanged
    {
        Color Color { get; }

        bool IsAvailable { get; }

        bool IsReadOnly { get; }
    }
}
