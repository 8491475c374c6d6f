// Stands in for Telerik UI for WPF's DragDropManager: hands WPF's own drop events to the handlers added here.
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public static class DragDropManager
    {
        public static void AddDropHandler(DependencyObject element, DragEventHandler handler)
        {
            ((UIElement)element).AddHandler(UIElement.DropEvent, new System.Windows.DragEventHandler((s, e) =>
                handler(s, new DragEventArgs(e.RoutedEvent, e.Source, e.Data))), true);
        }
    }
}
