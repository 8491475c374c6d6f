/*
 * WPF help page; the code-behind adds nothing beyond loading its markup.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
	/// <summary>
	/// Interaction logic for Communication Adapter.xaml
	/// </summary>
	public partial class CommunicationAdapter : Page
    {
		public CommunicationAdapter()
		{
			// Loads the XAML-defined content; nothing on the page exists until this call returns.
			this.InitializeComponent();
		}

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
