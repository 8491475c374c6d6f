using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for External Input Page.xaml
    /// </summary>
    public partial class ExternalInput : Page
    {
        public ExternalInput()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }
}
