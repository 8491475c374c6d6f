// Stand-in for Telerik UI for WPF's RadGridView (a control suite): a plain WPF DataGrid.
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class RadGridView : DataGrid
    {
    }
}
