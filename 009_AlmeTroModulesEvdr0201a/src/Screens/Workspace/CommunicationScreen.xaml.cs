/*
 * Code-behind for the communication screen, exported as one shared MEF instance whose imported
 * view model becomes its DataContext. Five popups act as a group. Each ShowPopupOffsetClicked
 * handler opens its own popup and closes the other four, so exactly that one is open afterwards.
 * ClosePopupClicked closes all five.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using AlmeTro.Infrastructure.ModuleRequirements;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
	/// <summary>
	/// Interaction logic for CommunicationScreen.xaml
	/// </summary>
	[Export]
	[PartCreationPolicy(CreationPolicy.Shared)]
	public partial class CommunicationEvdr0201aScreen : UserControl
	{
		/// <summary>
		/// The import goes through this property, whose setter stores the view model as
		/// DataContext. The getter reads it back with an as-cast, so it yields null whenever
		/// DataContext holds anything else.
		/// </summary>
		[Import]
// ReSharper disable once UnusedAutoPropertyAccessor.Local
		private CommunicationViewModel ViewModel
		{
			get { return DataContext as CommunicationViewModel; }
			set { DataContext = value; }
		}

		public CommunicationEvdr0201aScreen()
		{
			InitializeComponent();
			// Clearing DataContext after InitializeComponent discards any context set in XAML. The
			// screen then has none until MEF assigns the imported view model after construction.
			DataContext = null;
		}

		/// <summary>
		/// Popup events
		/// </summary>
		private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
		{
			// The IsOpen checks only skip redundant assignments; the net effect is popup 1 open
			// and the other four closed, and clicking again leaves popup 1 open rather than
			// toggling it.
			if (StandardPopup1.IsOpen == false)
			{
				StandardPopup1.IsOpen = true;
			}
			if (StandardPopup2.IsOpen == true)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup3.IsOpen == true)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup4.IsOpen == true)
			{
				StandardPopup4.IsOpen = false;
			}
			if (StandardPopup5.IsOpen == true)
			{
				StandardPopup5.IsOpen = false;
			}
		}

		/// <summary>
		/// Same pattern for popup 2: it opens and the others close, in an order that does not
		/// matter because each close is independent.
		/// </summary>
		private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
		{
			if (StandardPopup2.IsOpen == false)
			{
				StandardPopup2.IsOpen = true;
			}
			if (StandardPopup1.IsOpen == true)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup3.IsOpen == true)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup4.IsOpen == true)
			{
				StandardPopup4.IsOpen = false;
			}
			if (StandardPopup5.IsOpen == true)
			{
				StandardPopup5.IsOpen = false;
			}
		}
        
		private void ShowPopupOffsetClicked3(object sender, RoutedEventArgs e)
		{
			if (StandardPopup3.IsOpen == false)
			{
				StandardPopup3.IsOpen = true;
			}
			if (StandardPopup1.IsOpen == true)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup2.IsOpen == true)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup4.IsOpen == true)
			{
				StandardPopup4.IsOpen = false;
			}
			if (StandardPopup5.IsOpen == true)
			{
				StandardPopup5.IsOpen = false;
			}
		}

		/// <summary>
		/// Popup 4 opens and the rest close; the differing order of the close checks has no effect
		/// on the result.
		/// </summary>
		private void ShowPopupOffsetClicked4(object sender, RoutedEventArgs e)
		{
			if (StandardPopup4.IsOpen == false)
			{
				StandardPopup4.IsOpen = true;
			}
			if (StandardPopup1.IsOpen == true)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup3.IsOpen == true)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup2.IsOpen == true)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup5.IsOpen == true)
			{
				StandardPopup5.IsOpen = false;
			}
		}

		/// <summary>
		/// Popup 5 opens and popups 1 through 4 close, leaving it the only open one.
		/// </summary>
		private void ShowPopupOffsetClicked5(object sender, RoutedEventArgs e)
		{
			if (StandardPopup5.IsOpen == false)
			{
				StandardPopup5.IsOpen = true;
			}
			if (StandardPopup1.IsOpen == true)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup3.IsOpen == true)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup2.IsOpen == true)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup4.IsOpen == true)
			{
				StandardPopup4.IsOpen = false;
			}
		}
       
		/// <summary>
		/// Closes all five popups; running it when none is open changes nothing.
		/// </summary>
		private void ClosePopupClicked(object sender, RoutedEventArgs e)
		{
			if (StandardPopup1.IsOpen == true)
			{
				StandardPopup1.IsOpen = false;
			}
			if (StandardPopup2.IsOpen == true)
			{
				StandardPopup2.IsOpen = false;
			}
			if (StandardPopup3.IsOpen == true)
			{
				StandardPopup3.IsOpen = false;
			}
			if (StandardPopup4.IsOpen == true)
			{
				StandardPopup4.IsOpen = false;
			}
			if (StandardPopup5.IsOpen == true)
			{
				StandardPopup5.IsOpen = false;
			}
		}
	}
}
