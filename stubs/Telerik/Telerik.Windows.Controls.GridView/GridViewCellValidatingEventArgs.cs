// Stand-in for Telerik UI for WPF's GridViewCellValidatingEventArgs (a control suite): the edited cell and its new value.
using System;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCellValidatingEventArgs : EventArgs
    {
        public GridViewCellValidatingEventArgs(GridViewCell cell, object newValue)
        {
            Cell = cell;
            NewValue = newValue;
            IsValid = true;
        }

        public GridViewCell Cell { get; }
        public object NewValue { get; }
        public bool IsValid { get; set; }
        public string ErrorMessage { get; set; }
    }
}
