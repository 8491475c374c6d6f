/*
 * Code-behind for a MEF-exported shared user control whose DataContext is the imported
 * InformationViewModel, with click handlers that switch between two popups.
 */
namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;
    using AlmeTro.Modules.Evdr0201a.Resources.Strings;

    using NLog;

    /// <summary>
    /// Interaction logic for InformationScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class InformationScreen : UserControl
    {
        public InformationScreen()
        {
            this.InitializeComponent();

            // DataContext stays null until MEF assigns the imported ViewModel property, whose
            // setter writes it to DataContext.
            this.DataContext = null;
        }

        [Import]
        private InformationViewModel ViewModel
        {
            get { return this.DataContext as InformationViewModel; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Opens the first popup and closes the second, so these handlers never leave both open
        /// together.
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
        }

        /// <summary>
        /// Closes whichever popups are open and does nothing when neither is.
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
        }

        /// <summary>
        /// Counterpart of the first handler: opens the second popup and closes the first.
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
        }
    }
}
