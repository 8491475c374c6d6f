/*
 * Shows a screen of twelve popups, numbered 1 to 9 and 11 to 13, and uses its click handlers to
 * leave at most one of them open. MEF creates the control as a shared export. After construction,
 * MEF injects a view model, which becomes the control's DataContext. Until that happens, bindings
 * have nothing to resolve against. Each ShowPopupOffsetClicked handler opens its own popup and
 * then closes every other one, and ClosePopupClicked closes them all. The handlers share no state
 * except the popups' IsOpen flags, so a click's outcome depends only on which handler runs, not on
 * earlier clicks.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace {
  [Export]
  [PartCreationPolicy(CreationPolicy.Shared)]
  public partial class J1939MessageScreen:UserControl {
    /// <summary>
    /// The control holds no fields of its own. Everything the handlers touch comes from the named
    /// elements created by InitializeComponent, and the view model is kept only in DataContext.
    /// </summary>
    public J1939MessageScreen() {
      // Builds the visual tree from the XAML and assigns the StandardPopup fields used by every
      // handler below. Those fields are null until this call returns, so no handler may run before
      // construction finishes.
      this.InitializeComponent();
      // Assigning null sets a local value, and a local value stops the control from inheriting a
      // parent's DataContext. This keeps bindings from resolving against an unrelated object in
      // the gap between construction and the MEF import below.
      this.DataContext = null;
    }

    /// <summary>
    /// MEF fills this import after the constructor has run, even though the property is not public.
    /// Because the class is exported with CreationPolicy.Shared, a container hands out a single
    /// screen instance, and this setter runs on it during composition.
    /// </summary>
    [Import]
    J1939MessageViewModel ViewModel {
      // Reads the value back through DataContext with as. The result is null before the import
      // runs, and also if something later replaces DataContext with an object of another type.
      get { return this.DataContext as J1939MessageViewModel; }
      // There is no backing field, so the view model lives only in DataContext. Any code that
      // reassigns DataContext also changes what this property returns and what the XAML bindings
      // see.
      set { this.DataContext = value; }
    }

    /// <summary>
    /// Shows popup 1 and hides the rest. Worked case: with popup 3 open, a click opens 1 and then
    /// closes 3, leaving only 1 open. With 1 already open, the first check does nothing and the
    /// others find nothing to close. A second click therefore never toggles the popup shut; only
    /// ClosePopupClicked or another show handler does.
    /// </summary>
    private void ShowPopupOffsetClicked1(object sender, System.Windows.RoutedEventArgs e) {
      // The target opens before the others close. So for the duration of this method two popups
      // can be open at once. Every show handler in this class uses the same order, open first and
      // close second.
      if( !this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = true;
      }

      // Each check writes IsOpen only when the value would change, so popups that are already
      // closed get no write. Without the checks the end state would be the same, since false is
      // simply assigned again.
      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Popup 2 counterpart of the handler above. It opens 2, then closes 1 along with 3 to 9 and 11
    /// to 13, so afterward 2 is the only open popup.
    /// </summary>
    private void ShowPopupOffsetClicked2(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = true;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 3. The closing list differs from the previous handler only in where popup 1 is
    /// checked. Each close is independent of the others, so that ordering has no effect on the
    /// outcome.
    /// </summary>
    private void ShowPopupOffsetClicked3(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 4 and closes the other eleven. After this runs, exactly one IsOpen flag is true
    /// no matter which popup was open before.
    /// </summary>
    private void ShowPopupOffsetClicked4(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 5. Its first check reads StandardPopup5 without the this prefix, which refers to
    /// the same field as the other lines.
    /// </summary>
    private void ShowPopupOffsetClicked5(object sender, System.Windows.RoutedEventArgs e) {
      if( !StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 6 and closes the remaining eleven, following the open-then-close order described
    /// for popup 1.
    /// </summary>
    private void ShowPopupOffsetClicked6(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 7. If popup 7 was already the open one, the method leaves the screen unchanged.
    /// </summary>
    private void ShowPopupOffsetClicked7(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 8. Popup 1 appears in the closing list where 8 would otherwise be, so every
    /// popup except the target is still covered exactly once.
    /// </summary>
    private void ShowPopupOffsetClicked8(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 9 and closes every other popup, leaving 9 as the single open one.
    /// </summary>
    private void ShowPopupOffsetClicked9(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 11. The closing list goes straight from 9 to 1 and then 12 and 13, matching the
    /// set of popups the other handlers use.
    /// </summary>
    private void ShowPopupOffsetClicked11(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 12 and closes the other eleven. Clicking it while 12 is already open changes
    /// nothing.
    /// </summary>
    private void ShowPopupOffsetClicked12(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }

    /// <summary>
    /// Opens popup 13, the last in the set. Popup 1 is checked at the end of its closing list
    /// instead of 13.
    /// </summary>
    private void ShowPopupOffsetClicked13(object sender, System.Windows.RoutedEventArgs e) {
      if( !this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = true;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }
    }

    /// <summary>
    /// Closes all twelve popups and opens none, so afterward every IsOpen flag is false whatever
    /// was showing. Clicking it with nothing open writes nothing at all.
    /// </summary>
    private void ClosePopupClicked(object sender, System.Windows.RoutedEventArgs e) {

      // Unlike the show handlers, this list starts at popup 1 and goes in numeric order. The
      // checks are independent, so reordering them would not change the result.
      if( this.StandardPopup1.IsOpen ) {
        StandardPopup1.IsOpen = false;
      }

      if( this.StandardPopup2.IsOpen ) {
        StandardPopup2.IsOpen = false;
      }

      if( this.StandardPopup3.IsOpen ) {
        StandardPopup3.IsOpen = false;
      }

      if( this.StandardPopup4.IsOpen ) {
        StandardPopup4.IsOpen = false;
      }

      if( this.StandardPopup5.IsOpen ) {
        StandardPopup5.IsOpen = false;
      }

      if( this.StandardPopup6.IsOpen ) {
        StandardPopup6.IsOpen = false;
      }

      if( this.StandardPopup7.IsOpen ) {
        StandardPopup7.IsOpen = false;
      }

      if( this.StandardPopup8.IsOpen ) {
        StandardPopup8.IsOpen = false;
      }

      if( this.StandardPopup9.IsOpen ) {
        StandardPopup9.IsOpen = false;
      }

      if( this.StandardPopup11.IsOpen ) {
        StandardPopup11.IsOpen = false;
      }

      if( this.StandardPopup12.IsOpen ) {
        StandardPopup12.IsOpen = false;
      }

      // A popup added to this screen must be added here and to the closing list of every show
      // handler. Otherwise it would stay open when another popup is shown or when this handler
      // runs.
      if( this.StandardPopup13.IsOpen ) {
        StandardPopup13.IsOpen = false;
      }
    }
  }
}
