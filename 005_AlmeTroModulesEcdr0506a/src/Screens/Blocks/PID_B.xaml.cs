/*
 * Hosts the PID block view. Its DataContext becomes the shared MEF-imported PID_BViewModel, and
 * ele forwards to that view model to pick the PID element.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Telerik.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for PID_B.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class PID_B : UserControl
    {
        public int ele { get { return ViewModel.ele; } set { ViewModel.ele = value; } }

        public PID_B()
        {
            InitializeComponent();
            // Cleared here; the MEF import sets the view model afterwards.
            DataContext = null;
        }

        [Import]
        PID_BViewModel ViewModel { get { return DataContext as PID_BViewModel; } set { DataContext = value; } }
    }
}
