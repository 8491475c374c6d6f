/*
 * A WPF user control exported as one shared MEF instance, so every import receives the same
 * screen. MEF supplies its view model through a private property import that becomes the
 * DataContext. Three click handlers each open one of three popups and close the other two, so
 * through these handlers at most one popup is open at a time. A fourth handler closes all three.
 */
using AlmeTro.Modules.Efdr0201a.Screens.Workspace;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class OutputSettingsScreen : UserControl
    {
        #region Constructor

        public OutputSettingsScreen()
        {
            InitializeComponent();
            // Setting a local null value stops the control from inheriting a parent's DataContext,
            // so bindings stay empty until MEF assigns the view model.
            DataContext = null;
        }

        #endregion // Constructor

        #region View model

        /// <summary>
        /// MEF sets this private property after construction, which replaces the null DataContext;
        /// the getter yields null whenever DataContext is not this view model type.
        /// </summary>
        [Import]
        private OutputSettingsViewModel ViewModel
        {
            get { return DataContext as OutputSettingsViewModel; }
            set { DataContext = value; }
        }

        #endregion

        #region Events

        /// <summary>
        /// Opens popup 1 and closes popups 2 and 3; the other two open handlers follow the same
        /// pattern for their own popup.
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
        }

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
        }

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
        }

        /// <summary>
        /// Closes whichever of the three popups is open and leaves closed ones untouched.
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
        }

        #endregion // Events
    }
}
