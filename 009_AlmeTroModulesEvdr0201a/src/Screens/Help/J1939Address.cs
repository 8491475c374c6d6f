/*
 * WPF help page with no behaviour of its own beyond loading its XAML markup.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for J1939 Address.xaml
    /// </summary>
    public partial class J1939Address : Page
    {
        public J1939Address()
        {
            // Creates the markup-defined elements; any code touching them must run after this.
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
