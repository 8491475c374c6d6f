// Stand-in for Telerik UI for WPF's GridViewCell (a control suite): a plain WPF DataGrid cell.
using System.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewCell : DataGridCell
    {
    }
}
