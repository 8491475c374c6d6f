// Stand-in for Telerik UI for WPF's RadGridView (a control suite): a plain WPF DataGrid.
using System;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
        /// <summary>
        /// Raised before an edited text cell is committed, with the text converted to the bound
        /// property's type; an invalid verdict (or text that does not convert) cancels the edit.
        /// </summary>
        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating;

        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e)
        {
            var text = (e.EditingElement as TextBox)?.Text;
            var path = ((e.Column as DataGridBoundColumn)?.Binding as Binding)?.Path?.Path;
            var property = path == null ? null : e.Row.Item.GetType().GetProperty(path);
            if (e.EditAction == DataGridEditAction.Commit && CellValidating != null && text != null && property != null)
            {
                var args = new GridViewCellValidatingEventArgs { Cell = e.Column.GetCellContent(e.Row)?.Parent as DataGridCell };
                try
                {
                    args.NewValue = text == "" ? (object)text : Convert.ChangeType(text, property.PropertyType);
                    CellValidating(this, args);
                }
                catch (FormatException) { args.IsValid = false; }
                catch (OverflowException) { args.IsValid = false; }
                e.Cancel = !args.IsValid;
            }
            base.OnCellEditEnding(e);
        }
    }
}
