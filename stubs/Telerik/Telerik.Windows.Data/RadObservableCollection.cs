// Stand-in for Telerik UI for WPF's RadObservableCollection<T>: a plain ObservableCollection<T>.
using System.Collections.ObjectModel;

namespace Telerik.Windows.Data
{
    public class RadObservableCollection<T> : ObservableCollection<T>
    {
    }
}
