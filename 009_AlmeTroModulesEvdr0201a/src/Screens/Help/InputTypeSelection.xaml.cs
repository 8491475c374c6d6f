using System.Windows.Controls;
using System;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
    /// <summary>
    /// Interaction logic for Input Type Selection.xaml
    /// </summary>
    public partial class InputTypeSelection : Page
    {
        public InputTypeSelection()
        {
            InitializeComponent();
        }

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }
    }
}
