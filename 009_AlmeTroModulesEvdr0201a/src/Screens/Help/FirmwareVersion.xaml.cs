using System.Windows.Controls;
using System;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Firmware Version.xaml
    /// </summary>
    public partial class FirmwareVersion : Page
    {
        public FirmwareVersion()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }
}
