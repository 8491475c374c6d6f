// Stands in for Telerik UI for WPF's DiagramZoomEventArgs: a zoom about to happen (Handled cancels it).
namespace Telerik.Windows.Controls.Diagrams
{
    public class DiagramZoomEventArgs : RadRoutedEventArgs
    {
    }
}
