// Stand-in for Telerik UI for WPF's RadGridViewCommands (a control suite): handed on to the WPF DataGrid's commands.
using System.Windows.Controls;
using System.Windows.Input;

namespace Telerik.Windows.Controls
{
    public static class RadGridViewCommands
    {
        public static RoutedCommand CommitEdit { get { return DataGrid.CommitEditCommand; } }
    }
}
