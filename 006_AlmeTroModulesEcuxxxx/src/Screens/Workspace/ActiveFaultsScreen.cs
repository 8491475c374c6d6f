using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Modules.Ecuxxxx.Device;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using AlmeTro.Infrastructure;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for ActiveFaultsScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ActiveFaultsScreen : UserControl
    {
        public ActiveFaultsScreen()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        /// <summary>
        /// Gets this views data context.
        /// </summary>
        [Import]
        private ActiveFaultsViewModel ViewModel
        {
            get { return (this.DataContext as ActiveFaultsViewModel); }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Handles the IsVisibleChanged event of the ActiveFaults control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private void ActiveFaults_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewModel.ActiveFaultsScreenIsVisible = (bool)e.NewValue;
            ViewModel.ActiveFaultsScreenHandler(ViewModel.DeviceInfo.Online);
        }

    }
}
