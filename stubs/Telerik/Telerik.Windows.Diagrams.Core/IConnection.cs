// Stands in for Telerik UI for WPF's IConnection: a link between two shapes' connectors.
using System.Collections.ObjectModel;
using System.Windows;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IConnection : IContainerChild
    {
        IShape Source { get; set; }

        IShape Target { get; set; }

        string SourceConnectorPosition { get; set; }

        string TargetConnectorPosition { get; set; }

        IConnector SourceConnectorResult { get; }

        ObservableCollection<Point> ManipulationPoints { get; }

        void Attach(IConnector source = null, IConnector target = null);
    }
}
