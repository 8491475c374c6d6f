// Stands in for Telerik UI for WPF's ILink: a link between two items of a graph source.
namespace Telerik.Windows.Diagrams.Core
{
    public interface ILink
    {
    }
}
