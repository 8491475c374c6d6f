// Stands in for Telerik UI for WPF's IObservableGraphSource: a graph source that items can be added to and removed from.
namespace Telerik.Windows.Diagrams.Core
{
    public interface IObservableGraphSource : IGraphSource
    {
        void AddNode(object node);

        bool RemoveNode(object node);

        void AddLink(ILink link);

        bool RemoveLink(ILink link);
    }
}
