/*
 * WPF help page whose code-behind does nothing but load its XAML.
 */
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
	/// <summary>
	/// Interaction logic for Communication Tab.xaml
	/// </summary>
	public partial class CommunicationTab : Page
    {
		public CommunicationTab()
		{
			// Instantiates the markup-defined elements; named fields stay null before this call.
			this.InitializeComponent();
		}

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
