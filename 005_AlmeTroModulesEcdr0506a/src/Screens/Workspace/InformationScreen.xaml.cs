/*
 * A shared, exported user control whose data context is an InformationViewModel. The container
 * supplies that view model through a private imported property.
 */
namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    using System.ComponentModel.Composition;
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

    /// <summary>
    /// Interaction logic for InformationScreen.xaml
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class InformationScreen : UserControl
    {
        public InformationScreen()
        {
            this.InitializeComponent();
            // The data context stays null until the container assigns the imported ViewModel
            // property after construction.
            this.DataContext = null;
        }

        [Import]
        private InformationViewModel ViewModel
        {
            get
            {
                // Yields null whenever DataContext holds anything other than an
                // InformationViewModel.
                return this.DataContext as InformationViewModel;
            }
            set
            {
                this.DataContext = value;
            }
        }
    }
}
