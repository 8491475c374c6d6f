// Stand-in for Telerik UI for WPF's GridViewDataColumn (a control suite): a plain WPF text column.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class GridViewDataColumn : DataGridTextColumn
    {
        public string UniqueName { get; set; }

        public Binding DataMemberBinding
        {
            get { return (Binding)Binding; }
            set { Binding = value; }
        }

        public bool IsVisible
        {
            get { return Visibility == Visibility.Visible; }
            set { Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }
    }
}
