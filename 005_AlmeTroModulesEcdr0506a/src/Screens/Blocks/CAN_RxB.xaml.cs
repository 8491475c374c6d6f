/*
 * A shared MEF-exported view whose imported view model becomes its DataContext, with ele passing
 * straight through to that view model.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Blocks
{
    /// <summary>
    /// Interaction logic for CAN_RxB.xaml
    /// </summary>
    [Export, PartCreationPolicy(CreationPolicy.Shared)]
    public partial class CAN_RxB : UserControl
    {
        public int ele
        {
            get { return this.ViewModel.ele; }
            set { this.ViewModel.ele = value; }
        }

        public CAN_RxB()
        {
            InitializeComponent();

            // Cleared until MEF sets the imported view model, so reading or writing ele before
            // then throws because ViewModel is null.
            DataContext = null;
        }

        [Import()]
        CAN_RxBViewModel ViewModel
        {
            get { return this.DataContext as CAN_RxBViewModel; }
            set { this.DataContext = value; }
        }
    }
}
