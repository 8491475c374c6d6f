// Stands in for Telerik UI for WPF's IDiagramItem: a shape or connection of a diagram.
using System.Windows;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IDiagramItem
    {
        bool IsSelected { get; set; }

        Point Position { get; set; }

        SerializationInfo Serialize();

        void Deserialize(SerializationInfo info);
    }
}
