// Stand-in for Telerik UI for WPF's GroupRowEventArgs (a control suite). The stand-in grid has no
// grouping panel, so it never raises the event.
using System;

namespace Telerik.Windows.Controls.GridView
{
    public class GroupRowEventArgs : EventArgs
    {
        public GridViewGroupRow Row { get; set; }
    }
}
