using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.MITEZA.Screens
{
    /// <summary>
    /// Interaction logic for NavigationPane.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class NavigationPane : UserControl
    {
        public NavigationPane()
        {
            InitializeComponent();
            this.DataContext = null;
        }

        /// <summary>
        /// Import the view model for the Navigation pane.
        /// This view model will contain all necessary data to drive the navigation
        /// pane visibility.  The instance of the view model is shared throughout
        /// the screens that are under the control of the navigation pane.
        /// </summary>
        [Import]
        private NavigationPaneViewModel ViewModel
        {
            get
            {
                return this.DataContext as NavigationPaneViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
