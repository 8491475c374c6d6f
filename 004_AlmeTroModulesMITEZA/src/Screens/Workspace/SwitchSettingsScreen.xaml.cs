/*
 * Code-behind for a MEF-exported, shared user control whose DataContext is the imported
 * SwitchSettingsViewModel and which manages ten popups, StandardPopup1 through StandardPopup10.
 * Each ShowPopupOffsetClickedN handler opens popup N and closes the other nine, so afterwards
 * popup N is the only one of the set left open. ClosePopupClicked closes all ten. The handlers
 * touch only the popups' IsOpen flags and never the view model, so which popup is showing is view
 * state alone and is not kept anywhere else.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    /// <summary>
    /// Interaction logic for SwitchSettingsScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class SwitchSettingsScreen : UserControl
    {
        /// <summary>
        /// Runs before MEF satisfies the ViewModel property import, because property imports are
        /// set only after construction.
        /// </summary>
        public SwitchSettingsScreen()
        {
            InitializeComponent();
            // Leaves the control with no DataContext, whatever InitializeComponent set. Bindings
            // in the markup resolve only once the ViewModel import assigns one.
            DataContext = null;
        }

        /// <summary>
        /// MEF sets this private import after construction, and the setter stores the view model as
        /// DataContext, which is the only place the control keeps it. Because the part is Shared, a
        /// container hands out a single instance of this control.
        /// </summary>
        [Import]
        private SwitchSettingsViewModel ViewModel
        {
            // The as cast yields null while DataContext is still null from the constructor, or if
            // it holds any object that is not a SwitchSettingsViewModel.
            get { return DataContext as SwitchSettingsViewModel; }
            set { DataContext = value; }
        }

        /// <summary>
        /// Opens popup 1 and closes popups 2 to 10. Clicking again while popup 1 is open leaves it
        /// open rather than toggling it; only ClosePopupClicked or another handler closes it.
        /// </summary>
        private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
        {

            // The open step runs before the closes. The order has no effect, because each check
            // reads and writes only its own popup's IsOpen.
            if (StandardPopup1.IsOpen == false)
            {
                StandardPopup1.IsOpen = true;
            }

            // Each close is guarded by an IsOpen test, so a popup that is already closed is not
            // written again; the end state is the same either way.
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
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Same pattern for popup 2: opens 2 and closes the other nine, including popup 1, so
        /// switching from popup 1 to popup 2 needs one click.
        /// </summary>
        private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
        {
            // Setting IsOpen to true on an already open popup would change nothing, so this guard
            // only avoids a redundant write.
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
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 3 and closes the other nine. Popups 1 and 2 are checked first, then 4 to 10
        /// in ascending order.
        /// </summary>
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
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 4 and closes the other nine, in the order 1, 3, 2, then 5 to 10.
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
            // Popup 3 is checked before popup 2 here and in the handlers for 5 to 10. This changes
            // nothing, since the ten checks are independent of one another.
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
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 5 and closes the rest. Like every ShowPopupOffsetClicked handler, it reads
        /// only the popups' current IsOpen flags and ignores sender and the event arguments.
        /// </summary>
        private void ShowPopupOffsetClicked5(object sender, RoutedEventArgs e)
        {

            // If popup 5 was already the open one, this guard skips the write and the following
            // checks find every other popup closed, so the call changes nothing.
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
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 6 and closes the other nine, again skipping its own popup in the list of
        /// closes.
        /// </summary>
        private void ShowPopupOffsetClicked6(object sender, RoutedEventArgs e)
        {
            // Popup 6 is opened first, so during the closes below two popups can briefly be open
            // at once before the others are shut.
            if (StandardPopup6.IsOpen == false)
            {
                StandardPopup6.IsOpen = true;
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
            if (StandardPopup5.IsOpen == true)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }




        /// <summary>
        /// Opens popup 7 and closes the other nine. The close list skips 7 and keeps the 1, 3, 2
        /// order used since the fourth handler.
        /// </summary>
        private void ShowPopupOffsetClicked7(object sender, RoutedEventArgs e)
        {
            if (StandardPopup7.IsOpen == false)
            {
                StandardPopup7.IsOpen = true;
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
            if (StandardPopup5.IsOpen == true)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 8 and closes the other nine, leaving popup 8 as the only open one of the
        /// set.
        /// </summary>
        private void ShowPopupOffsetClicked8(object sender, RoutedEventArgs e)
        {
            if (StandardPopup8.IsOpen == false)
            {
                StandardPopup8.IsOpen = true;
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
            if (StandardPopup5.IsOpen == true)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 9 and closes the other nine, ending with popup 10.
        /// </summary>
        private void ShowPopupOffsetClicked9(object sender, RoutedEventArgs e)
        {
            if (StandardPopup9.IsOpen == false)
            {
                StandardPopup9.IsOpen = true;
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
            if (StandardPopup5.IsOpen == true)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }

        /// <summary>
        /// Opens popup 10 and closes popups 1 to 9. This is the last of the ten handlers, each of
        /// which repeats the same open-one, close-the-rest steps for a different popup.
        /// </summary>
        private void ShowPopupOffsetClicked10(object sender, RoutedEventArgs e)
        {
            // Popup 10 is the highest-numbered popup, so the close list below runs from 1 up to 9
            // with no gap.
            if (StandardPopup10.IsOpen == false)
            {
                StandardPopup10.IsOpen = true;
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
            if (StandardPopup5.IsOpen == true)
            {
                StandardPopup5.IsOpen = false;
            }
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                // This is the last close step; after it, popup 10 is the only open popup of the
                // ten.
                StandardPopup9.IsOpen = false;
            }
        }

        /// <summary>
        /// Closes all ten popups and opens none. After it runs, no popup from this set is open,
        /// whichever handler ran before.
        /// </summary>
        private void ClosePopupClicked(object sender, RoutedEventArgs e)
        {
            // Unlike the ShowPopupOffsetClicked handlers, no popup is exempt here, so all ten
            // checks run in ascending order.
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
            if (StandardPopup6.IsOpen == true)
            {
                StandardPopup6.IsOpen = false;
            }
            if (StandardPopup7.IsOpen == true)
            {
                StandardPopup7.IsOpen = false;
            }
            if (StandardPopup8.IsOpen == true)
            {
                StandardPopup8.IsOpen = false;
            }
            if (StandardPopup9.IsOpen == true)
            {
                StandardPopup9.IsOpen = false;
            }
            // Popups that are already closed pass through the guards untouched, so calling this
            // with nothing open does nothing.
            if (StandardPopup10.IsOpen == true)
            {
                StandardPopup10.IsOpen = false;
            }
        }
    }
}
