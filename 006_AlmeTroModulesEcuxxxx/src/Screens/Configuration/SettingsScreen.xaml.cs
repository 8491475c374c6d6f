/*
 * Hosts the settings view, an empty control, and takes its view model through a MEF import that
 * sets DataContext. The control is shared, so one instance exists per container.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class SettingsScreen : UserControl
    {
        public SettingsScreen()
        {
            InitializeComponent();

            DataContext = null;
        }

        [Import]
        private SettingsViewModel ViewModel
        {
            get
            {
                return DataContext as SettingsViewModel;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
