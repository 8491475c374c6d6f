/*
 * Hosts the ramp block view. Its DataContext becomes the shared MEF-imported RampBViewModel, and
 * ele forwards to that view model to select the ramp element.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for RampB.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class RampB : UserControl
    {
        public int ele { get { return ViewModel.ele; } set { ViewModel.ele = value; } }

        public RampB()
        {
            InitializeComponent();
            // Stays null until MEF sets the imported view model.
            DataContext = null;
        }

        [Import]
        private RampBViewModel ViewModel { get { return DataContext as RampBViewModel; } set { DataContext = value; } }
    }
}
