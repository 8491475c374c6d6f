/*
 * WPF help page whose code-behind only loads its XAML markup.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Baud Rate.xaml
    /// </summary>
    public partial class BAUDRate : Page
    {
        public BAUDRate()
        {
            // Builds the page's element tree from markup; named elements are unusable before this
            // runs.
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
