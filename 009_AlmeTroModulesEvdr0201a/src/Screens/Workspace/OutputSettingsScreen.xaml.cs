using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
    public partial class OutputSettingsScreen : UserControl
	{
		public OutputSettingsScreen()
		{
			InitializeComponent();

			this.DataContext = null;
		}

		[Import]
		private OutputSettingsViewModel ViewModel
		{
			get { return this.DataContext as OutputSettingsViewModel; }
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
			if (StandardPopup2.IsOpen != false)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup3.IsOpen != false)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup4.IsOpen != false)
			{
				StandardPopup4.IsOpen = false;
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
			if (StandardPopup1.IsOpen != false)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup3.IsOpen != false)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup4.IsOpen != false)
			{
				StandardPopup4.IsOpen = false;
			}
		}

		private void ShowPopupOffsetClicked3(object sender, System.Windows.RoutedEventArgs e)
		{
			// Toggles the popup's Opens property so the popup will be 
			// displayed when clicked.
			if (StandardPopup3.IsOpen != true)
			{
				StandardPopup3.IsOpen = true;
			}
			if (StandardPopup1.IsOpen != false)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup2.IsOpen != false)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup4.IsOpen != false)
			{
				StandardPopup4.IsOpen = false;
			}
		}

		private void ShowPopupOffsetClicked4(object sender, System.Windows.RoutedEventArgs e)
		{
			// Toggles the popup's Opens property so the popup will be 
			// displayed when clicked.
			if (StandardPopup4.IsOpen != true)
			{
				StandardPopup4.IsOpen = true;
			}
			if (StandardPopup1.IsOpen != false)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup3.IsOpen != false)
			{
				StandardPopup3.IsOpen = false;
			}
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
			if (StandardPopup2.IsOpen != false)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup3.IsOpen != false)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup4.IsOpen != false)
			{
				StandardPopup4.IsOpen = false;
			}
		}
	}
}
