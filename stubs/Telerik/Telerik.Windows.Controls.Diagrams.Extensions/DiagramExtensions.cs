// Stands in for Telerik UI for WPF's DiagramExtensions: Print hands the diagram to WPF's print dialog.
using System.Windows.Controls;
using Telerik.Windows.Controls.Diagrams;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    public static class DiagramExtensions
    {
        public static void Print(this RadDiagram diagram, RadDiagramPrintSettings settings)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                dialog.PrintVisual(diagram, settings.Title);
            }
        }
    }
}
