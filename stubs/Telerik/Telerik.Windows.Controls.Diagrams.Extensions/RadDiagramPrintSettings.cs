// Stands in for Telerik UI for WPF's RadDiagramPrintSettings: how a diagram is printed.
using System.Windows;

namespace Telerik.Windows.Controls.Diagrams
{
    public class RadDiagramPrintSettings
    {
        public RadDiagramPrintSettings(string title, Thickness pageMargin, double dpi)
        {
            this.Title = title;
        }

        public string Title { get; }
    }
}
