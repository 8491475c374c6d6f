/*
 * Exported, shared view whose data context is the imported external-input settings view model: the
 * constructor clears DataContext, then MEF assigns the view model through the private ViewModel
 * property, whose getter reads it back.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    /// <summary>
    /// Code-behind for ExternalInputSettingsScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ExternalInputSettingsScreen : UserControl
    {
        public ExternalInputSettingsScreen()
        {
            InitializeComponent();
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
