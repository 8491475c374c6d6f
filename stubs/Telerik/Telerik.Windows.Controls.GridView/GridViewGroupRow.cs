// Stand-in for Telerik UI for WPF's GridViewGroupRow (a control suite): a group's header row.
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewGroupRow
    {
        public bool IsExpanded { get; set; }
        public IGroup Group { get; set; }
    }
}
