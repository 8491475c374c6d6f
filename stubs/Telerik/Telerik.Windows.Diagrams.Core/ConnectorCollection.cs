// Stands in for Telerik UI for WPF's ConnectorCollection: the connectors of a shape, found by name.
using System.Collections.ObjectModel;
using System.Linq;

namespace Telerik.Windows.Diagrams.Core
{
    public class ConnectorCollection : ObservableCollection<IConnector>
    {
        public IConnector this[string name]
        {
            get { return this.FirstOrDefault(c => c.Name == name); }
        }
    }
}
