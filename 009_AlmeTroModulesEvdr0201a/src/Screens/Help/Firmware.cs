/*
 * WPF help page; the code-behind only loads the content declared in XAML.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Firmware.xaml
    /// </summary>
    public partial class Firmware : Page
    {
        public Firmware()
        {
            // Builds the element tree from markup before the page is shown.
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
