using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Scale Settings Screen.xaml
    /// </summary>
    public partial class ScaleSettingsScreen : Page
    {
        public ScaleSettingsScreen()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }

    
}
