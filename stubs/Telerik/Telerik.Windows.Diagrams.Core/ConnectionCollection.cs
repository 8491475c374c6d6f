// Stands in for Telerik UI for WPF's ConnectionCollection: the connections of a diagram.
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Telerik.Windows.Diagrams.Core
{
    public class ConnectionCollection : ReadOnlyCollection<IConnection>
    {
        public ConnectionCollection(IList<IConnection> connections)
            : base(connections)
        {
        }
    }
}
