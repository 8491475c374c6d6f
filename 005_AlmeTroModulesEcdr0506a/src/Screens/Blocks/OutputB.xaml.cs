/*
 * Hosts the output block view. Its DataContext becomes the shared MEF-imported OutputBViewModel,
 * and ele passes straight through to that view model to pick the output element.
 */
#pragma warning disable 1591

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
     

    /// <summary>
    /// Interaction logic for OutputB.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]   
    public partial class OutputB : UserControl
    {
        public int ele { get { return ViewModel.ele; } set { ViewModel.ele = value; } }

        public OutputB()
        {
            InitializeComponent();
            // MEF sets the imported view model after construction, which replaces this null.
            DataContext = null;
        }

        [Import]
        private OutputBViewModel ViewModel { get { return DataContext as OutputBViewModel; } set { DataContext = value; } }
    }
}
#pragma warning restore 1591
