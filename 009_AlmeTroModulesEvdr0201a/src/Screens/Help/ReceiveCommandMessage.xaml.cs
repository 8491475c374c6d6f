using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Receive Command Message.xaml
    /// </summary>
    public partial class ReceiveCommandMessage : Page
    {
        public ReceiveCommandMessage()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }
}
