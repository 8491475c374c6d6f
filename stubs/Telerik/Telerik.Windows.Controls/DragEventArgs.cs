// Stands in for Telerik UI for WPF's DragDrop DragEventArgs: the data dropped on an element.
using System.Windows;

namespace Telerik.Windows.DragDrop
{
    public class DragEventArgs : RadRoutedEventArgs
    {
        public DragEventArgs(RoutedEvent routedEvent, object source, IDataObject data)
            : base(routedEvent, source)
        {
            this.Data = data;
        }

        public object Data { get; }
    }
}
