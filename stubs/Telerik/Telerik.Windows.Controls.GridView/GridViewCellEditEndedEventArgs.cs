// Stand-in for Telerik UI for WPF's GridViewCellEditEndedEventArgs (a control suite): a cell edit was committed.
using System;

namespace Telerik.Windows.Controls
{
    public class GridViewCellEditEndedEventArgs : EventArgs
    {
    }
}
