using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Transmit External Input Value.xaml
    /// </summary>
    public partial class TransmitExternalInputValue : Page
    {
        public TransmitExternalInputValue()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }
}
