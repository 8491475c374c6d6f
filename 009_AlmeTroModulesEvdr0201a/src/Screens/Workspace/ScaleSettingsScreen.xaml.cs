using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ScaleSettingsScreen : UserControl
	{
		public ScaleSettingsScreen()
		{
			InitializeComponent();

			this.DataContext = null;
		}

		[Import]
		private ScaleSettingsViewModel ViewModel
		{
			get { return this.DataContext as ScaleSettingsViewModel; }
			set { this.DataContext = value; }
		}

		private void ShowPopupOffsetClicked1(object sender, System.Windows.RoutedEventArgs e)
		{
			// Toggles the popup's Opens property so the popup will be 
			// displayed when clicked.
			if (StandardPopup1.IsOpen != true)
			{
				StandardPopup1.IsOpen = true;
			}

			// Hide the second Popup if the user clicks the PopupButton.
			if (StandardPopup2.IsOpen != false)
			{
				StandardPopup2.IsOpen = false;
			}
		}

		private void ClosePopupClicked(object sender, System.Windows.RoutedEventArgs e)
		{
			// Toggles the popup's Opens property so the popup will be 
			// closed when clicked.
			if (StandardPopup1.IsOpen != false)
			{
				StandardPopup1.IsOpen = false;
			}

			// Hide the second Popup if the user clicks the PopupButton.
			if (StandardPopup2.IsOpen != false)
			{
				StandardPopup2.IsOpen = false;
			}
		}

		private void ShowPopupOffsetClicked2(object sender, System.Windows.RoutedEventArgs e)
		{
			// Toggles the popup's Opens property so the popup will be 
			// displayed when clicked.
			if (StandardPopup2.IsOpen != true)
			{
				StandardPopup2.IsOpen = true;
			}

			// Hide the first Popup if the user clicks the PopupButton.
			if (StandardPopup1.IsOpen != false)
			{
				StandardPopup1.IsOpen = false;
			}
		}
	}
}
