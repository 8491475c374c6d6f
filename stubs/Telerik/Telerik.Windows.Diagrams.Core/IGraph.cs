// Stands in for Telerik UI for WPF's IGraph: a diagram, as a router is given it.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IGraph
    {
    }
}
