/*
 * Hosts the project view, an empty control, whose view model arrives through a MEF import that
 * becomes its DataContext. The shared policy gives one instance per container.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ProjectScreen : UserControl
    {
        public ProjectScreen()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private ProjectViewModel ViewModel
        {
            get
            {
                return DataContext as ProjectViewModel;
            }
            set
            {
                DataContext = value;
            }
        }
    }
}
