// Stand-in for Telerik UI for WPF's GridViewColumnCollection (a control suite): the grid's columns, found by unique name.
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    public class GridViewColumnCollection : Collection<DataGridColumn>
    {
        public GridViewColumnCollection(ObservableCollection<DataGridColumn> columns) : base(columns)
        {
        }

        public GridViewDataColumn this[string uniqueName]
        {
            get { return this.OfType<GridViewDataColumn>().FirstOrDefault(c => c.UniqueName == uniqueName); }
        }
    }
}
