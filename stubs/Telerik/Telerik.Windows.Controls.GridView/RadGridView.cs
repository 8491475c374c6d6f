// Stand-in for Telerik UI for WPF's RadGridView (a control suite): a plain WPF DataGrid.
namespace Telerik.Windows.Controls
{
    public class RadGridView : GridView.GridViewDataControl
    {
    }
}
