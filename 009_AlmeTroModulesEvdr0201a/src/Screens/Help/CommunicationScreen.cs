/*
 * WPF help page with no logic of its own; its content comes from the paired XAML.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Communication Screen.xaml
    /// </summary>
    public partial class CommunicationScreen : Page
    {
        public CommunicationScreen()
        {
            // Creates the page's elements from markup, so it must precede any access to them.
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
