/*
 * A shared MEF screen whose imported view model is also its DataContext. Every time the screen
 * becomes visible, it has that view model rebuild its fault list from the latest data.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// Shows the active faults each time the screen is shown.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ActiveFaultsScreen : UserControl
    {
        public ActiveFaultsScreen()
        {
            InitializeComponent();
            // Stays null until MEF sets ViewModel, whose setter stores the view model here.
            DataContext = null;
        }

        [Import]
        private ActiveFaultsViewModel ViewModel
        {
            get { return DataContext as ActiveFaultsViewModel; }
            set { DataContext = value; }
        }

        private void ActiveFaults_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is true only when the control becomes visible, and hiding it does nothing.
            if ((bool)e.NewValue)
                ViewModel.RefreshActiveFaults();
        }
    }
}
