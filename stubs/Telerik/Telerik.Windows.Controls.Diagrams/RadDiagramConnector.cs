// Stands in for Telerik UI for WPF's RadDiagramConnector: a named point of a shape at a relative Offset (0..1 of its size).
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams
{
    public class RadDiagramConnector : Control, IConnector
    {
        public Point Offset { get; set; }

        public IShape Shape { get; set; }
    }
}
