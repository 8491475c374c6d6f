/*
 * A shared, MEF-exported WPF view. Its imported NewMITEZAViewModel is kept only as its
 * DataContext, which the constructor first sets to null so that no inherited context applies
 * before the import.
 */
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class NewMITEZAScreen : UserControl
    {
        public NewMITEZAScreen()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        NewMITEZAViewModel ViewModel
        {
            get { return DataContext as NewMITEZAViewModel; }
            set { DataContext = value; }
        }
    }
}
