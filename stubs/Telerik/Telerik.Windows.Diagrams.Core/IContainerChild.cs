// Stands in for Telerik UI for WPF's IContainerChild: an item that a container shape can hold.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IContainerChild : IDiagramItem
    {
    }
}
