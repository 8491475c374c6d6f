/*
 * Screen control exported as one shared MEF part. Its DataContext starts null, and the imported
 * NewEcuxxxxViewModel is stored in and read back from DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace {
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.Shared)]
    public partial class NewEcuxxxxScreen : UserControl {
        public NewEcuxxxxScreen() {
            InitializeComponent();

            DataContext = null;
        }

        [Import]
        private NewEcuxxxxViewModel ViewModel { get { return DataContext as NewEcuxxxxViewModel; } set { DataContext = value; } }
    }
}
