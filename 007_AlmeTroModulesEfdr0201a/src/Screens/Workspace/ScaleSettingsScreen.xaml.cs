/*
 * A WPF user control exported as one shared MEF instance. MEF assigns its view model through a
 * private property import that becomes the DataContext. It has a single popup, which one handler
 * opens and another closes.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class ScaleSettingsScreen : UserControl
    {
        #region Constructor

        public ScaleSettingsScreen()
        {
            InitializeComponent();
            // A local null value blocks an inherited DataContext until the MEF import supplies the
            // view model.
            DataContext = null;
        }

        #endregion // Constructor

        #region View model

        /// <summary>
        /// MEF calls this setter after construction; the getter returns null if DataContext holds
        /// anything other than this view model type.
        /// </summary>
        [Import]
        private ScaleSettingsViewModel ViewModel
        {
            get { return DataContext as ScaleSettingsViewModel; }
            set { DataContext = value; }
        }

        #endregion

        #region Events

        private void ShowPopupOffsetClicked1(object sender, RoutedEventArgs e)
        {
            if (!StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = true;
            }
        }

        private void ClosePopupClicked(object sender, RoutedEventArgs e)
        {
            if (StandardPopup1.IsOpen)
            {
                StandardPopup1.IsOpen = false;
            }
        }

        #endregion // Events
    }
}
