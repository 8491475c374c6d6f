/*
 * Code-behind for a shared, MEF-exported user control. The constructor clears the data context,
 * and MEF's import of FaultHistoryViewModel through the private ViewModel property sets it, so
 * bindings stay empty until composition.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows;
    using System.Windows.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class FaultHistoryScreen: UserControl
    {
        public FaultHistoryScreen()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private FaultHistoryViewModel ViewModel
        {
            get
            {
                return DataContext as FaultHistoryViewModel;
            }
            set { DataContext = value; }
        }
    }
}
