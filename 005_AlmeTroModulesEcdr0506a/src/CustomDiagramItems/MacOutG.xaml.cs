/*
 * Code-behind for a WPF user control; its constructor only loads the matching XAML layout through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    /// <summary>
    /// Interaction logic for MacOutG.xaml
    /// </summary>
    public partial class MacOutG : UserControl
    {
        public MacOutG()
        {
            this.InitializeComponent();

        }
    }
}
