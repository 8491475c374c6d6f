// Stands in for Telerik UI for WPF's RadDiagramToolbox: a plain WPF items control; dragging one of its entries (whose
// DataContext has a Shape) onto a RadDiagram drops a copy of that shape (DiagramDropInfo).
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Telerik.Windows.Diagrams.Core;

namespace Telerik.Windows.Controls.Diagrams.Extensions
{
    public class RadDiagramToolbox : HeaderedItemsControl
    {
        private Point? dragStart;

        protected override void OnPreviewMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            this.dragStart = e.GetPosition(this);
        }

        protected override void OnPreviewMouseMove(MouseEventArgs e)
        {
            base.OnPreviewMouseMove(e);
            if (this.dragStart == null || e.LeftButton != MouseButtonState.Pressed
                || (e.GetPosition(this) - this.dragStart.Value).Length < SystemParameters.MinimumHorizontalDragDistance)
            {
                return;
            }

            this.dragStart = null;
            var context = ((e.OriginalSource as FrameworkElement)?.DataContext);
            var shape = context?.GetType().GetProperty("Shape")?.GetValue(context) as IShape;
            if (shape != null)
            {
                var info = SerializationService.Default.SerializeItems(new IDiagramItem[] { shape });
                System.Windows.DragDrop.DoDragDrop(this, new DataObject(typeof(DiagramDropInfo), new DiagramDropInfo(info.ToString())), DragDropEffects.Copy);
            }
        }
    }
}
