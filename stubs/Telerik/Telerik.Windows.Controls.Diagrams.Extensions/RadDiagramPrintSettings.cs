// Stands in for Telerik UI for WPF's RadDiagramPrintSettings: how a diagram is printed.
using System.Windows;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    public class RadDiagramPrintSettings
    {
        public RadDiagramPrintSettings(string title, Thickness pageMargin, double dpi)
        {
            this.Title = title;
            this.PageMargin = pageMargin;
            this.Dpi = dpi;
        }

        public string Title { get; }

        public Thickness PageMargin { get; }

        public double Dpi { get; }
    }
}
