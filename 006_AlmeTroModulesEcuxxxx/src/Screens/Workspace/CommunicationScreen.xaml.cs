/*
 * Code-behind for a shared, MEF-exported user control whose data context is the imported
 * CommunicationViewModel. The private ViewModel property is the only code path that sets the data
 * context.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    using AlmeTro.Modules.Ecuxxxx;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class CommunicationEcuxxxxScreen: UserControl
    {
        public CommunicationEcuxxxxScreen()
        {
            InitializeComponent();
            // A local null blocks any inherited data context until MEF supplies the import.
            DataContext = null;
        }

        [Import]
        private CommunicationViewModel ViewModel
        {
            get
            {
                return DataContext as CommunicationViewModel;
            }
            set { DataContext = value; }
        }
    }
}
