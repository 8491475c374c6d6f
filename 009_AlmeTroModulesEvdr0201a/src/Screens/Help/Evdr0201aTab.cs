using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Help
{
	/// <summary>
	/// Interaction logic for EVDR-0201a Tab.xaml
	/// </summary>
	public partial class Evdr0201aTab : Page
    {
		public Evdr0201aTab()
		{
			this.InitializeComponent();
		}

        private void RichTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {

        }
    }
}
