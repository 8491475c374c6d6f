// Stand-in for Telerik UI for WPF's GridViewDataColumn: a plain WPF DataGridTextColumn bound through DataMemberBinding.
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class GridViewDataColumn : DataGridTextColumn
    {
        public BindingBase DataMemberBinding
        {
            get { return Binding; }
            set { Binding = value; }
        }
    }
}
