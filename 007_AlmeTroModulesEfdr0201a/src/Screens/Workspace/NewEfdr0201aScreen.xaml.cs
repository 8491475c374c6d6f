/*
 * Shared MEF-exported view whose DataContext is the imported NewEfdr0201aViewModel, through the
 * private ViewModel property.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class NewEfdr0201aScreen : UserControl
    {
        public NewEfdr0201aScreen()
        {
            InitializeComponent();
            // Setting null locally blocks an inherited DataContext until MEF sets the view model.
            DataContext = null;
        }

        [Import]
        private NewEfdr0201aViewModel ViewModel
        {
            get { return DataContext as NewEfdr0201aViewModel; }
            set { DataContext = value; }
        }
    }
}
