// Stands in for Telerik UI for WPF's IContainerGenerator: maps a diagram's data items to their containers.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IContainerGenerator
    {
        IDiagramItem ContainerFromItem(object item);

        object ItemFromContainer(IDiagramItem container);
    }
}
