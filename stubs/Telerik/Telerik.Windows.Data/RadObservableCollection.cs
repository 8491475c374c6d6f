// Stand-in for Telerik UI for WPF's RadObservableCollection (a control suite): a plain observable collection.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
    }
}
