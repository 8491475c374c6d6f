/*
 * Code-behind for a WPF user control; its constructor only loads the control's XAML through
 * InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.CustomDiagramItems
{
    /// <summary>
    /// Interaction logic for Comment.xaml
    /// </summary>
    public partial class Comment : UserControl
    {
        public Comment()
        {
            this.InitializeComponent();

        }
    }
}
