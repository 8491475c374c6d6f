/*
 * Shared MEF-exported view whose imported ExternalInputSettingsViewModel becomes its DataContext,
 * so its bindings resolve against that view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class ExternalInputSettingsScreen : UserControl
    {
        public ExternalInputSettingsScreen()
        {
            InitializeComponent();
            // A local null stops the parent's DataContext from being inherited until the import
            // assigns the view model.
            DataContext = null;
        }

        [Import]
        private ExternalInputSettingsViewModel ViewModel
        {
            get { return DataContext as ExternalInputSettingsViewModel; }
            set { DataContext = value; }
        }
    }
}
