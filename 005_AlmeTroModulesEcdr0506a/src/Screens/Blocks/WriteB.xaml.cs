/*
 * Shared MEF-exported view whose DataContext is the imported WriteBViewModel. The constructor
 * clears DataContext and the import then sets it, so ele forwards to the view model only after
 * composition.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for WriteB.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class WriteB : UserControl
    {
        public WriteB()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private WriteBViewModel ViewModel
        {
            get { return DataContext as WriteBViewModel; }
            set { DataContext = value; }
        }

        public int ele
        {
            get { return ViewModel.ele; }
            set { ViewModel.ele = value; }
        }
    }
}
