/*
 * Shared MEF-exported view bound to the imported ReverseSequenceViewModel, which the import writes
 * straight into DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class ReverseSequenceScreen : UserControl
    {
        public ReverseSequenceScreen()
        {
            InitializeComponent();
            // A local null keeps the parent's DataContext from applying before the import runs.
            DataContext = null;
        }

        [Import]
        private ReverseSequenceViewModel ViewModel
        {
            get { return DataContext as ReverseSequenceViewModel; }
            set { DataContext = value; }
        }
    }
}
