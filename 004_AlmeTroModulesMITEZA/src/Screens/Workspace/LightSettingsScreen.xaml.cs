/*
 * Code-behind for a settings view that MEF exports as one shared instance, with the imported
 * LightSettingsViewModel as its data context. Ten popups, StandardPopup1 to StandardPopup10, are
 * driven by ten click handlers. Handler N opens popup N and then closes the other nine, so after
 * any of these handlers at most one popup is open. ClosePopupClicked closes all ten. The handlers
 * share no state beyond the popups' own IsOpen values, and none of them reads its sender or event
 * arguments, so a handler gives the same result whatever raised it.
 */
using System.ComponentModel.Composition;
using System.Windows;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace {
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class LightSettingsScreen
    {
        /// <summary>
        /// Runs before MEF fills the imported ViewModel property, because property imports are set
        /// on an object that is already constructed; until then the view has no view model.
        /// </summary>
        public LightSettingsScreen()
        {
            // Builds the element tree, which assigns the StandardPopup fields; every handler below
            // dereferences them, so none of the handlers may run before this call.
            InitializeComponent();
            // A local null value outranks any DataContext inherited from a parent element, so
            // bindings in this view resolve against nothing, rather than against a parent's
            // context, until the import setter assigns the view model.
            this.DataContext = null;
        }
        /// <summary>
        /// Property import: MEF calls the setter once composition resolves a LightSettingsViewModel
        /// export. The view model is kept only in DataContext, with no separate backing field.
        /// </summary>
        [Import]
        private LightSettingsViewModel ViewModel
        {
            // The as cast yields null instead of throwing when DataContext holds something other
            // than a LightSettingsViewModel, including the null set in the constructor.
            get { return this.DataContext as LightSettingsViewModel; }
            // Assigning here replaces whatever DataContext holds, and that is how bindings in the
            // view pick up the view model.
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Opens popup 1 and closes popups 2 to 10. Clicking again while popup 1 is open leaves it
        /// open, because the handler never toggles; it only makes popup 1 the single open popup.
        /// </summary>
        private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
        {
            // The open step runs first. Each later check touches only one other popup, so the
            // order of those checks does not change the end state.
            if (!StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen =  true;
            }

            // Example: popup 6 is open and this handler runs. Popup 1 opens, the check for 6 finds
            // it open and closes it, and the rest stay closed.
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
        }

        /// <summary>
        /// The same pattern applied to popup 2: its own check is the open step, and the close list
        /// skips 2 but includes 1.
        /// </summary>
        private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
        {
            // If popup 2 is already open, nothing is assigned here and only the other nine popups
            // are checked.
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
        }
        /// <summary>
        /// Popup 3 variant; the close list runs through 1, 2 and then 4 to 10.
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
        }
        /// <summary>
        /// Popup 4 variant. From here on, the close list checks popup 3 before popup 2. Because
        /// each check is independent, the outcome is the same as checking in numeric order.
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
        }
        /// <summary>
        /// Popup 5 variant. For example, with popups 2 and 9 both open, both are closed and popup 5
        /// is left as the only open popup.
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
        }
        /// <summary>
        /// Popup 6 variant; each of the other nine popups is forced closed, whatever its current
        /// state.
        /// </summary>
        private void ShowPopupOffsetClicked6(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = true;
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

            if (StandardPopup5.IsOpen)
            {
                StandardPopup5.IsOpen = false;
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
        }
        /// <summary>
        /// Popup 7 variant. Each IsOpen check guards its assignment, so a popup that is already
        /// closed receives no write.
        /// </summary>
        private void ShowPopupOffsetClicked7(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup7.IsOpen)
            {
                StandardPopup7.IsOpen = true;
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

            if (StandardPopup5.IsOpen)
            {
                StandardPopup5.IsOpen = false;
            }

            if (StandardPopup6.IsOpen)
            {
                StandardPopup6.IsOpen = false;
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
        }
        /// <summary>
        /// Popup 8 variant; the close list skips 8 and covers 1 to 7 plus 9 and 10.
        /// </summary>
        private void ShowPopupOffsetClicked8(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup8.IsOpen)
            {
                StandardPopup8.IsOpen = true;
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

            if (StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = false;
            }

            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
        }
        /// <summary>
        /// Popup 9 variant. If popup 9 is already the only open popup, every check fails and the
        /// handler changes nothing.
        /// </summary>
        private void ShowPopupOffsetClicked9(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup9.IsOpen)
            {
                StandardPopup9.IsOpen = true;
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

            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }
        }
        /// <summary>
        /// Popup 10 variant. Adding an eleventh popup would need its own handler and a new close
        /// check in every handler here and in ClosePopupClicked; otherwise it could stay open
        /// alongside another popup.
        /// </summary>
        private void ShowPopupOffsetClicked10(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = true;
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
        }
        /// <summary>
        /// Closes all ten popups and opens none. When every popup is already closed, it makes no
        /// assignment at all.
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

            // This is the last check; once it runs, no popup in this view is open.
            if (StandardPopup10.IsOpen)
            {
                StandardPopup10.IsOpen = false;
            }

        }
    }
}
