/*
 * Code-behind for a shared, MEF-exported user control whose view model is injected through a
 * private imported property that sets DataContext. The constructor clears DataContext after the
 * XAML loads, so bindings only get a source once the import assigns the CommunicationViewModel.
 * Five click handlers each open one of StandardPopup1 to StandardPopup5 and close the other four,
 * leaving at most one of them open. ClosePopupClicked closes all five.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
  #region Export CommunicationModemScreen

  /// <summary>
  ///   Interaction logic for CommunicationScreen.xaml
  /// </summary>
  [Export]
  [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
  public partial class CommunicationEvdr0201Screen : UserControl {
    #region Construction

    /// <summary>
    /// With the Shared creation policy the container hands out one instance of this control.
    /// </summary>
    public CommunicationEvdr0201Screen() {
      // Any DataContext left by the XAML is dropped right after loading, and bindings stay without
      // a source until MEF sets ViewModel.
      InitializeComponent();

      // We set this to null now to make sure it's bound after we call instantiate the ViewModel. 
      // That way we know we don't call initializeComponent within the constructor of the ViewModel in case
      // One of the properties has already been set.
      DataContext = null;
    }
    #endregion

    #region Properties

    /// <summary>
    /// The getter returns null while DataContext holds anything other than a
    /// CommunicationViewModel, and the setter replaces DataContext for the whole control tree.
    /// </summary>
    [Import]
    private CommunicationViewModel ViewModel {
      get { return DataContext as CommunicationViewModel; }
      set { DataContext = value; }
    }

    #endregion

    /// <summary>
    /// Popup 1 is opened and the other four are closed; for example, with popup 3 open, this leaves
    /// only popup 1 open.
    /// </summary>
    private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
    {
      if (!StandardPopup1.IsOpen)
      {
        StandardPopup1.IsOpen = true;
      }

      if (StandardPopup2.IsOpen)
      {
        StandardPopup2.IsOpen = false;
      }
      if (StandardPopup3.IsOpen)
      {
        StandardPopup3.IsOpen = false;
      }

      if (StandardPopup4.IsOpen)
      {
        StandardPopup4.IsOpen = false;
      }
      if (StandardPopup5.IsOpen)
      {
        StandardPopup5.IsOpen = false;
      }
    }

    /// <summary>
    /// Same pattern as the first handler, keeping only popup 2 open.
    /// </summary>
    private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
    {
      if (!StandardPopup2.IsOpen)
      {
        StandardPopup2.IsOpen = true;
      }

      if (StandardPopup1.IsOpen)
      {
        StandardPopup1.IsOpen = false;
      }
      if (StandardPopup3.IsOpen)
      {
        StandardPopup3.IsOpen = false;
      }

      if (StandardPopup4.IsOpen)
      {
        StandardPopup4.IsOpen = false;
      }
      if (StandardPopup5.IsOpen)
      {
        StandardPopup5.IsOpen = false;
      }
    }

    /// <summary>
    /// Same pattern, keeping only popup 3 open.
    /// </summary>
    private void ShowPopupOffsetClicked3(object sender, RoutedEventArgs e)
    {
      if (!StandardPopup3.IsOpen)
      {
        StandardPopup3.IsOpen = true;
      }

      if (StandardPopup1.IsOpen)
      {
        StandardPopup1.IsOpen = false;
      }
      if (StandardPopup2.IsOpen)
      {
        StandardPopup2.IsOpen = false;
      }

      if (StandardPopup4.IsOpen)
      {
        StandardPopup4.IsOpen = false;
      }
      if (StandardPopup5.IsOpen)
      {
        StandardPopup5.IsOpen = false;
      }
    }

    /// <summary>
    /// Popup 4 stays open; the others are closed in a different order, with the same result.
    /// </summary>
    private void ShowPopupOffsetClicked4(object sender, RoutedEventArgs e)
    {
      if (!StandardPopup4.IsOpen)
      {
        StandardPopup4.IsOpen = true;
      }

      if (StandardPopup1.IsOpen)
      {
        StandardPopup1.IsOpen = false;
      }
      if (StandardPopup3.IsOpen)
      {
        StandardPopup3.IsOpen = false;
      }

      if (StandardPopup2.IsOpen)
      {
        StandardPopup2.IsOpen = false;
      }
      if (StandardPopup5.IsOpen)
      {
        StandardPopup5.IsOpen = false;
      }
    }


    /// <summary>
    /// Popup 5 stays open and popups 1 to 4 are closed.
    /// </summary>
    private void ShowPopupOffsetClicked5(object sender, RoutedEventArgs e)
    {
      if (!StandardPopup5.IsOpen)
      {
        StandardPopup5.IsOpen = true;
      }

      if (StandardPopup1.IsOpen)
      {
        StandardPopup1.IsOpen = false;
      }
      if (StandardPopup3.IsOpen)
      {
        StandardPopup3.IsOpen = false;
      }

      if (StandardPopup2.IsOpen)
      {
        StandardPopup2.IsOpen = false;
      }
      if (StandardPopup4.IsOpen)
      {
        StandardPopup4.IsOpen = false;
      }
    }

    /// <summary>
    /// Closes every popup; popups that are already closed are left untouched, so calling it with
    /// none open changes nothing.
    /// </summary>
    private void ClosePopupClicked(object sender, RoutedEventArgs e)
    {
      if (StandardPopup1.IsOpen)
      {
        StandardPopup1.IsOpen = false;
      }
      if (StandardPopup2.IsOpen)
      {
        StandardPopup2.IsOpen = false;
      }
      if (StandardPopup3.IsOpen)
      {
        StandardPopup3.IsOpen = false;
      }
      if (StandardPopup4.IsOpen)
      {
        StandardPopup4.IsOpen = false;
      }
      if (StandardPopup5.IsOpen)
      {
        StandardPopup5.IsOpen = false;
      }
    }
  }

  #endregion
}
