using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for J1939 Settings Screen.xaml
    /// </summary>
    public partial class J1939SettingsScreen : Page
    {
        public J1939SettingsScreen()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }
}
