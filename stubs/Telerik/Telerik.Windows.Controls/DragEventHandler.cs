// Stands in for Telerik UI for WPF's DragDrop DragEventHandler.
namespace Telerik.Windows.DragDrop
{
    public delegate void DragEventHandler(object sender, DragEventArgs e);
}
