/*
 * A WPF user control exported to MEF as a shared instance. MEF fills the ViewModel import, and
 * that view model becomes the control's DataContext. The click handlers keep at most one of three
 * popups open: each show handler opens its own popup and closes the other two, and the close
 * handler shuts all three.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class InformationScreen : UserControl
    {
        public InformationScreen()
        {
            InitializeComponent();
            // A local null stops the control from inheriting its parent's DataContext until the
            // import below assigns the view model.
            DataContext = null;
        }

        [Import]
        InformationViewModel ViewModel
        {
            // There is no separate field, so the getter returns null whenever DataContext holds
            // anything other than an InformationViewModel.
            get { return DataContext as InformationViewModel; }
            set { DataContext = value; }
        }

        // Opens the popup and closes the other popups
        private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
        {

            // The IsOpen checks only skip writing a value the popup already has. The end state is
            // popup 1 open and popups 2 and 3 closed.
            if (!StandardPopup1.IsOpen)
                StandardPopup1.IsOpen = true;

            if (StandardPopup2.IsOpen)
                StandardPopup2.IsOpen = false;

            if (StandardPopup3.IsOpen)
                StandardPopup3.IsOpen = false;
        }

        // Closes the popup
        private void ClosePopupClicked(object sender, RoutedEventArgs e)
        {
            // One handler serves all three popups, so it closes every open popup whichever button
            // raised the event.
            if (StandardPopup1.IsOpen)
                StandardPopup1.IsOpen = false;

            if (StandardPopup2.IsOpen)
                StandardPopup2.IsOpen = false;

            if (StandardPopup3.IsOpen)
                StandardPopup3.IsOpen = false;
        }


        // Opens the popup and closes the other popups
        private void ShowPopupOffsetClicked2(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup2.IsOpen)
                StandardPopup2.IsOpen = true;

            if (StandardPopup1.IsOpen)
                StandardPopup1.IsOpen = false;

            if (StandardPopup3.IsOpen)
                StandardPopup3.IsOpen = false;
        }

        // Opens the popup and closes the other popups
        private void ShowPopupOffsetClicked3(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup3.IsOpen)
                StandardPopup3.IsOpen = true;

            if (StandardPopup1.IsOpen)
                StandardPopup1.IsOpen = false;

            if (StandardPopup2.IsOpen)
                StandardPopup2.IsOpen = false;
        }
    }
}
