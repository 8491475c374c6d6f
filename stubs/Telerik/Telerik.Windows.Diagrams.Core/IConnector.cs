// Stands in for Telerik UI for WPF's IConnector: a named point of a shape, placed by its relative Offset.
using System.Windows;

namespace Telerik.Windows.Diagrams.Core
{
    public interface IConnector
    {
        string Name { get; set; }

        Point Offset { get; set; }

        IShape Shape { get; set; }
    }
}
