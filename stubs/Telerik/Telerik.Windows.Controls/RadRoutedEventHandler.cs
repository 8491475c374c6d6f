// Stands in for Telerik UI for WPF's RadRoutedEventHandler.
namespace Telerik.Windows
{
    public delegate void RadRoutedEventHandler(object sender, RadRoutedEventArgs e);
}
