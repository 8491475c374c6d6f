/*
 * Hosts the communication view as one MEF-shared control whose DataContext stays null until MEF
 * sets the imported view model through the private ViewModel property.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    /// <summary>
    /// The bus search, unit selection and firmware download screen.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class CommunicationEcdr0506aScreen : UserControl
    {
        public CommunicationEcdr0506aScreen()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private CommunicationViewModel ViewModel
        {
            // Returns null whenever the DataContext is not a CommunicationViewModel.
            get { return DataContext as CommunicationViewModel; }
            set { DataContext = value; }
        }
    }
}
