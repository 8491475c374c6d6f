using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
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
            this.DataContext = null;
        }

        /// <summary>
        /// Gets or sets the view model.
        /// </summary>
        /// <value>
        /// The view model.
        /// </value>
        [Import]
        private InformationViewModel ViewModel
        {
            get { return this.DataContext as InformationViewModel; }
            set { this.DataContext = value; }
        }
        
        /// <summary>
        /// Called when [show popup offset clicked1].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
        /// Called when [close popup clicked].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
        /// Called when [show popup offset clicked2].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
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
