/*
 * A shared, MEF-exported WPF view whose view model is injected through a private import and held
 * as its data context.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    /// <summary>
    /// Code-behind for NewEvdr0201aScreen.xaml
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export]
    public partial class NewEvdr0201aScreen : UserControl
    {
        public NewEvdr0201aScreen()
        {
            this.InitializeComponent();
            // Leaves bindings empty until MEF fills the import after construction.
            this.DataContext = null;
        }

        /// <summary>
        /// The getter yields null whenever DataContext holds anything other than this view model
        /// type.
        /// </summary>
        [Import]
        private NewEvdr0201aViewModel ViewModel
        {
            get { return this.DataContext as NewEvdr0201aViewModel; }
            set { this.DataContext = value; }
        }
    }
}
