/*
 * A WPF view exported through MEF as one shared instance; MEF injects its view model into the
 * import property, which stores it as the DataContext for bindings.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class NewEvdr0201Screen : UserControl
    {
        public NewEvdr0201Screen()
        {
            this.InitializeComponent();
            // Bindings stay empty until MEF assigns the imported view model.
            this.DataContext = null;
        }

        [Import]
        NewEvdr0201ViewModel ViewModel
        {
            get { return this.DataContext as NewEvdr0201ViewModel; }
            set { this.DataContext = value; }
        }
    }
}
