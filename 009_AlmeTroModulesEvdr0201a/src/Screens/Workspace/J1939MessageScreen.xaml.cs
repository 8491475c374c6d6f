/*
 * Keeps thirteen popups in a mutually exclusive group and gives the screen its view model.
 * Composition exports the control as a shared part and imports a J1939MessageViewModel through a
 * private property that stores it in DataContext. Handlers numbered 1 to 13 each open their own
 * popup and close the other twelve, so after any of them runs at most one popup of the group is
 * open. ClosePopupClicked closes all thirteen. Each handler reads and writes only the popups'
 * IsOpen flags and keeps no other state.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class J1939MessageScreen : UserControl
    {
        /// <summary>
        /// Runs before composition fills the import below, so the control exists for a short time
        /// with no view model attached.
        /// </summary>
        public J1939MessageScreen()
        {
            // Builds the named elements the handlers reach, so nothing in this class may touch a
            // StandardPopup field before this call.
            InitializeComponent();

            // Starts the screen with a null data context, so bindings find no source until the
            // imported ViewModel setter runs. Composition sets imports only after the constructor
            // returns, so this line cannot overwrite the injected view model.
            this.DataContext = null;
        }

        /// <summary>
        /// Composition assigns this private property when it satisfies the part's imports. The
        /// setter is the only path shown by which the view model reaches DataContext.
        /// </summary>
        [Import]
        private J1939MessageViewModel ViewModel
        {
            // The as cast returns null if DataContext is still null or holds some other type, so
            // callers must check for null rather than expect an exception.
            get { return this.DataContext as J1939MessageViewModel; }
            // Writing DataContext makes the view model the binding source for this control and for
            // any child that does not set its own data context.
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Opens popup 1 and closes popups 2 to 13. Example: popup 7 is open when this runs; popup
        /// 1 opens, the check on popup 7 closes it, and popup 1 ends up the only one open. If popup
        /// 1 is already open it stays open, because nothing here toggles it shut.
        /// </summary>
        private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
        {
            // The guard skips the write when popup 1 is already open, so a second call changes
            // nothing for this popup.
            if (!StandardPopup1.IsOpen)
            {
                // Popup 1 opens before the others close. Only popup 1 is missing from the list
                // that follows, so the order cannot undo this step.
                StandardPopup1.IsOpen = true;
            }
            //Close other popup
            if (StandardPopup2.IsOpen)
            {
                StandardPopup2.IsOpen = false;
            }
            // Every check below is independent: it closes one popup if it is open and does nothing
            // if it is closed. Skipping or reordering checks changes no outcome, but leaving one
            // out would let that popup stay open beside popup 1.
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                // After this last check, popup 1 is the only open popup of the thirteen, whatever
                // the state was before.
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Same pattern as handler 1 with popups 1 and 2 swapped. Popup 2 opens and the close list
        /// covers 1 and 3 to 13. Example: with popups 1 and 4 open, both close and popup 2 alone
        /// stays open.
        /// </summary>
        private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
        {
            // A second call while popup 2 is open keeps it open. Closing is left to
            // ClosePopupClicked or to another numbered handler.
            if (!StandardPopup2.IsOpen)
            {
                StandardPopup2.IsOpen = true;
            }
            //Close other popup
            if (StandardPopup1.IsOpen)
            {
                // Popup 1 is checked first here because it takes the slot popup 2 holds in the
                // other handlers. The result depends only on which popups are listed, not on their
                // order.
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 3 and closes 1, 2 and 4 to 13. The close list puts popup 2 before popup 1,
        /// which changes nothing, since each check acts on a single popup.
        /// </summary>
        private void ShowPopupOffsetClicked3(object sender, RoutedEventArgs e)
        {
            // The skipped write leaves popup 3 open when it is already open, so this handler never
            // acts as a toggle.
            if (!StandardPopup3.IsOpen)
            {
                StandardPopup3.IsOpen = true;
            }
            //Close other popup
            if (StandardPopup2.IsOpen)
            {
                StandardPopup2.IsOpen = false;
            }
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup4.IsOpen)
            {
                StandardPopup4.IsOpen = false;
            }
            if (StandardPopup5.IsOpen)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            // If a fourteenth popup joins the group, it needs a check in every numbered handler
            // and in ClosePopupClicked, or it can stay open beside another popup.
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 4 and closes the other twelve. Example: no popup is open, so popup 4 opens
        /// and each check finds its popup closed and writes nothing.
        /// </summary>
        private void ShowPopupOffsetClicked4(object sender, RoutedEventArgs e)
        {
            // The guard stops a second write to a popup that is already open.
            if (!StandardPopup4.IsOpen)
            {
                StandardPopup4.IsOpen = true;
            }
            //Close other popup
            if (StandardPopup2.IsOpen)
            {
                StandardPopup2.IsOpen = false;
            }
            if (StandardPopup3.IsOpen)
            {
                StandardPopup3.IsOpen = false;
            }
            // Popup 1 appears here in the slot popup 4 has in handler 1. Any handler's close list
            // must name every other popup exactly once.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup5.IsOpen)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 5 and closes 1 to 4 and 6 to 13. Example: popup 12 is open, so popup 5
        /// opens, the popup 12 check closes it, and popup 5 alone is open.
        /// </summary>
        private void ShowPopupOffsetClicked5(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup5.IsOpen)
            {
                StandardPopup5.IsOpen = true;
            }
            //Close other popup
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
            // Closing popup 1 in the middle of the list is harmless, because no check reads a
            // popup that an earlier step changed, except the one this handler opened.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 6 and closes the other twelve, with the same open-first, then close order as
        /// the handlers above.
        /// </summary>
        private void ShowPopupOffsetClicked6(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = true;
            }
            //Close other popup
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
            // Popup 1 takes popup 6's usual position here, so popup 6 itself is never in this
            // handler's close list.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 7 and closes 1 to 6 and 8 to 13. Example: popup 7 is already open and popup
        /// 3 is too, so the guard writes nothing for 7, popup 3 closes, and popup 7 stays open
        /// alone.
        /// </summary>
        private void ShowPopupOffsetClicked7(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            // The popup 1 check sits where popup 7 would be, so the popup just opened is never
            // shut by its own handler.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 8 and closes every other popup of the group, so at most one of the thirteen
        /// is open when it returns.
        /// </summary>
        private void ShowPopupOffsetClicked8(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            // Popup 1 is closed at popup 8's usual position; the set of popups closed is still
            // every popup other than 8.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 9 and closes 1 to 8 and 10 to 13. Example: popups 2 and 13 are open, so
        /// popup 9 opens, both close, and popup 9 alone remains open.
        /// </summary>
        private void ShowPopupOffsetClicked9(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            // Each check is its own if block, so a popup that is already closed costs only a read
            // of IsOpen.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 10 and closes the other twelve, leaving popup 10 the only open popup of the
        /// group.
        /// </summary>
        private void ShowPopupOffsetClicked10(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            // Popup 1 replaces popup 10 in this close list; renumbering popups means updating the
            // opened popup and its close list together.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 11 and closes 1 to 10, 12 and 13, by the same steps as the other numbered
        /// handlers.
        /// </summary>
        private void ShowPopupOffsetClicked11(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            // Popup 1 takes the slot of popup 11, which this handler has just opened and must keep
            // open.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 12 and closes the other twelve. Example: popup 11 is open, so popup 12
        /// opens, popup 11 closes, and popup 12 alone remains.
        /// </summary>
        private void ShowPopupOffsetClicked12(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            // Popup 1 is checked at popup 12's usual position; the outcome is the same as checking
            // it first.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 13 and closes 1 to 12, the last handler in the numbered group.
        /// </summary>
        private void ShowPopupOffsetClicked13(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = true;
            }
            //Close other popup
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            // Popup 1 is checked last here, in the slot popup 13 holds in the other handlers;
            // after this check popup 13 alone is open.
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes all thirteen popups and opens none. If none is open, every check is false and
        /// nothing changes, so calling it twice is the same as calling it once.
        /// </summary>
        private void ClosePopupClicked(object sender, RoutedEventArgs e)
        {
            //Close popup
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
            // As in the numbered handlers, each check stands alone, so a popup left open by any
            // path is closed here whatever the others' state.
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
            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
            if (StandardPopup11.IsOpen)
            {
                StandardPopup11.IsOpen = false;
            }
            if (StandardPopup12.IsOpen)
            {
                StandardPopup12.IsOpen = false;
            }
            // After this last check no popup of the group is open, so the next numbered handler
            // starts from an empty state.
            if (StandardPopup13.IsOpen)
            {
                StandardPopup13.IsOpen = false;
            }
        }

    }
}
