namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System.ComponentModel.Composition; 

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    /// <summary>
    /// Interaction logic for J1939SettingsScreen.xaml
    /// </summary>
    public partial class J1939SettingsScreen
    {
        public J1939SettingsScreen()
        {
            this.InitializeComponent();
            //Ignore setting the view model, IOC will do this
            this.DataContext = null;
        }
        [Import]
        private J1939SettingsViewModel ViewModel
        {
            get { return DataContext as J1939SettingsViewModel; }

            set { DataContext = value; }

        }
    }
}
