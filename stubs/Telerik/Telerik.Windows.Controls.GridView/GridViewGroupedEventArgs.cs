// Stand-in for Telerik UI for WPF's GridViewGroupedEventArgs (a control suite). The stand-in grid has no
// grouping panel, so it never raises the event.
using System;

namespace Telerik.Windows.Controls
{
    public class GridViewGroupedEventArgs : EventArgs
    {
        public object Action { get; }
    }
}
