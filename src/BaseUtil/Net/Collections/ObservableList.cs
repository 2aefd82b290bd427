/*
 * An observable collection that its readers can also take as a read-only observable list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BaseUtil.Net.Collections
{
    public class ObservableList<T> : ObservableCollection<T>, IObservableReadOnlyList<T>
    {
        #region Construction

        public ObservableList()
        {
        }

        public ObservableList(IEnumerable<T> items) : base(items)
        {
        }

        #endregion
    }
}
