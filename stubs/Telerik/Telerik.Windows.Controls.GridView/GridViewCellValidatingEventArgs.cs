// Stand-in for Telerik UI for WPF's GridViewCellValidatingEventArgs: the edited cell, its new value and the handler's verdict.
using System;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCellValidatingEventArgs : EventArgs
    {
        public DataGridCell Cell { get; set; }
        public object NewValue { get; set; }
        public bool IsValid { get; set; } = true;
        public string ErrorMessage { get; set; }
    }
}
