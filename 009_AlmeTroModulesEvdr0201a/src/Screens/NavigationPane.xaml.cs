using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens
{
    /// <summary>
    /// Interaction logic for NavigationPane.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared), Export]
    public partial class NavigationPane : UserControl
    {
        #region [ Construction Methods ]

        /// <summary>
        /// Initializes a new instance of the NavigationPane class.
        /// </summary>
        public NavigationPane()
        {            
            InitializeComponent();
            this.DataContext = null;
        }

        #endregion

        #region [ Properties ]

        /// <summary>
        /// Gets or sets the View Model Property.
        /// </summary>
        [Import]
        NavigationPaneViewModel ViewModel
        {
            get { return this.DataContext as NavigationPaneViewModel; }
            set { this.DataContext = value; }
        }

        #endregion
    }
}
