// Stands in for Telerik UI for WPF's ManipulationRoutedEventArgs: a connection being drawn and the connector it reaches.
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams
{
    public class ManipulationRoutedEventArgs : RadRoutedEventArgs
    {
        public ManipulationRoutedEventArgs(IConnection connection, IConnector connector, ManipulationStatus manipulationStatus)
        {
            this.Connection = connection;
            this.Connector = connector;
            this.ManipulationStatus = manipulationStatus;
        }

        public IConnection Connection { get; }

        public IConnector Connector { get; }

        public ManipulationStatus ManipulationStatus { get; }
    }
}
