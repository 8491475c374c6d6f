// Stands in for Telerik UI for WPF's IGraphSource: the data a diagram is bound to.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IGraphSource
    {
    }
}
