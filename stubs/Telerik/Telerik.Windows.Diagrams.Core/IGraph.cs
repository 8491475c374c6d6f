// Stands in for Telerik UI for WPF's IGraph: a diagram's shapes and connections.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IGraph
    {
        ShapeCollection Shapes { get; }

        ConnectionCollection Connections { get; }
    }
}
