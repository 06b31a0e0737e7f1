using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Siemens.Automation.UI.Common.ViewModel
{
    /// <summary>
    /// An ObservableCollection whose PropertyChanged (Count and the indexer) can be watched
    /// through the collection's own type, not only through INotifyPropertyChanged.
    /// </summary>
    public class ObservableCollectionWithObservableCount<T> : ObservableCollection<T>
    {
        public new event PropertyChangedEventHandler PropertyChanged
        {
            add { base.PropertyChanged += value; }
            remove { base.PropertyChanged -= value; }
        }
    }
}
