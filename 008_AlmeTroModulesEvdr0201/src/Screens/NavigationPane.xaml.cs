/*
 * Shared MEF-exported WPF control whose bindings resolve against an imported view model. The
 * constructor clears the data context, and MEF then sets the private ViewModel import, which makes
 * the view model the DataContext.
 */
namespace AlmeTro.Modules.Evdr0201.Screens
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;

    /// <summary>
    /// <para> - Interaction logic for NavigationPane.xaml </para>
    /// </summary>
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class NavigationPane : UserControl
    {
        #region Constructors

        public NavigationPane()
        {
            InitializeComponent();

            // Removes design time data context as binding
            DataContext = null;
        }

        #endregion Constructors

        #region Properties
        /// <summary>
        /// MEF fills this import after the constructor has run, so the view model replaces the null
        /// DataContext. The getter yields null whenever DataContext holds any other type.
        /// </summary>
        [Import]
        private NavigationPaneViewModel ViewModel
        {
            get { return DataContext as NavigationPaneViewModel; }
            set { DataContext = value; }
        }
        #endregion
    }
}
