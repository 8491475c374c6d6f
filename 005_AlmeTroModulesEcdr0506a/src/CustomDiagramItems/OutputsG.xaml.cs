/*
 * Code-behind that loads this user control's layout from XAML via InitializeComponent.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    public partial class OutputsG : UserControl
    {
        public OutputsG()
        {
            InitializeComponent();
        }
    }
}
