/*
 * Code-behind for the communication screen: MEF supplies the shared view model as data context,
 * and click handlers switch among three popups so that after any handler runs at most one of them
 * is open.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using DmcLib;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class CommunicationMITEZAScreen : UserControl
	{
		public CommunicationMITEZAScreen()
		{
			InitializeComponent();
			this.DataContext = null;
		}

		/// <summary>
		/// Opens popup 1 and closes the other two; the two show handlers below do the same for
		/// popups 2 and 3.
		/// </summary>
		private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
		{
			if (!StandardPopup1.IsOpen)
				StandardPopup1.IsOpen = true;
			if (StandardPopup2.IsOpen)
				StandardPopup2.IsOpen = false;
			if (StandardPopup3.IsOpen)
				StandardPopup3.IsOpen = false;
		}

		/// <summary>
		/// Closes whichever popups are open.
		/// </summary>
		private void ClosePopupClicked(object sender, RoutedEventArgs e)
		{
			if (StandardPopup1.IsOpen)
				StandardPopup1.IsOpen = false;
			if (StandardPopup2.IsOpen)
				StandardPopup2.IsOpen = false;
			if (StandardPopup3.IsOpen)
				StandardPopup3.IsOpen = false;
		}

		private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
		{
			if (!StandardPopup2.IsOpen)
				StandardPopup2.IsOpen = true;
			if (StandardPopup1.IsOpen)
				StandardPopup1.IsOpen = false;
			if (StandardPopup3.IsOpen)
				StandardPopup3.IsOpen = false;
		}

		private void ShowPopupOffsetClicked3(object sender, RoutedEventArgs e)
		{
			if (!StandardPopup3.IsOpen)
				StandardPopup3.IsOpen = true;
			if (StandardPopup1.IsOpen)
				StandardPopup1.IsOpen = false;
			if (StandardPopup2.IsOpen)
				StandardPopup2.IsOpen = false;
		}


		/// <summary>
		/// Set by MEF after construction; until then the null data context set in the constructor
		/// keeps the screen from inheriting its parent's.
		/// </summary>
		[Import]
		private CommunicationViewModel ViewModel
		{
			get { return this.DataContext as CommunicationViewModel; }
			set { this.DataContext = value; }
		}
	}
}
