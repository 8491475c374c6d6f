using System.ComponentModel.Composition;
using System.Windows;
using AlmeTro.Modules.Evdr0201a.Screens.Help;

namespace AlmeTro.Modules.Evdr0201a.Screens
{
    /// <summary>
    /// The module's ribbon tab: log on and off, read and write the configuration, help.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class RibbonTab : Microsoft.Windows.Controls.Ribbon.RibbonTab
    {
        public RibbonTab()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private RibbonTabViewModel ViewModel
        {
            get { return DataContext as RibbonTabViewModel; }
            set { DataContext = value; }
        }

        private void HelpClicked(object sender, RoutedEventArgs e)
        {
            new HelpMainScreen().Show();
        }
    }
}
