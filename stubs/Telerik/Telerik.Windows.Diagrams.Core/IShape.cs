// Stands in for Telerik UI for WPF's IShape: a diagram shape with its named connectors.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IShape : IContainerChild
    {
        ConnectorCollection Connectors { get; }
    }
}
