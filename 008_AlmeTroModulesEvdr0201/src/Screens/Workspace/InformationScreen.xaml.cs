/*
 * Code-behind for the information screen. MEF imports its view model into the DataContext, and
 * three click handlers drive two popups so that at most one is open at a time. The Shared creation
 * policy makes MEF hand out a single instance of this control.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
  [Export]
  [PartCreationPolicy (CreationPolicy.Shared)]
  public partial class InformationScreen : UserControl
  {
    /*
     * Constructor
     */
    public InformationScreen()
    {
      this.InitializeComponent ();
      // The DataContext stays null until MEF assigns the imported ViewModel.
      this.DataContext = null;
    }

    [Import]
    InformationViewModel ViewModel
    {
      // Returns null when the DataContext is unset or holds a different type.
      get { return this.DataContext as InformationViewModel; }
      set { this.DataContext = value; }
    }

    /// <summary>
    /// Opens the first popup and closes the second, so they never overlap.
    /// </summary>
    private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
    {
      if (StandardPopup1.IsOpen == false)
      {
        StandardPopup1.IsOpen = true;
      }

      if (StandardPopup2.IsOpen == true)
      {
        StandardPopup2.IsOpen = false;
      }
    }

    /// <summary>
    /// Closes both popups whichever one is open.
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
    }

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
    }
  }
}
