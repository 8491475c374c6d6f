// Stands in for Telerik UI for WPF's IShape: a diagram shape with its named connectors.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IShape : IContainerChild
    {
        double Width { get; set; }

        double Height { get; set; }

        ConnectorCollection Connectors { get; }
    }
}
