/*
 * Shared MEF-exported view whose imported ExternalInputSettingsViewModel is stored as its
 * DataContext for all its bindings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ExternalInputSettingsScreen : UserControl
    {
        public ExternalInputSettingsScreen()
        {
            InitializeComponent();
            // A local null keeps the parent's DataContext from being inherited until the import
            // assigns the view model.
            this.DataContext = null;
        }

        [Import]
        private ExternalInputSettingsViewModel ViewModel
        {
            get { return this.DataContext as ExternalInputSettingsViewModel; }
            set { this.DataContext = value; }
        }
    }
}
