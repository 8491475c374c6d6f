/*
 * Adds a shared ribbon group to the tools region whose view model exposes a command that opens the
 * module's communication screen in the workspace region. MEF fills the private ViewModel import,
 * which becomes the group's DataContext.
 */
namespace AlmeTro.Modules.Evdr0201.Screens
{
    // Namespaces
    #region Namespace references
    using System.ComponentModel.Composition;
    using AlmeTro.Infrastructure;
    using AlmeTro.Infrastructure.ModuleRequirements;
    using AlmeTro.Modules.Evdr0201.Screens.Workspace;
    using Microsoft.Practices.ServiceLocation;
    using Microsoft.Windows.Controls.Ribbon;
    using Microsoft.Practices.Prism.Regions;
    using System.Linq;
    using AlmeTro.Infrastructure.ProjectManagement;
    #endregion

    /// <summary>
    /// Logic for toolbar view
    /// </summary>
    [ViewSortHintAttribute("01"), ViewExport(RegionName = "ToolsRegion")]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class ToolsRibbonGroup : RibbonGroup
    {
        public ToolsRibbonGroup()
        {
            InitializeComponent();

            this.DataContext = null;
        }

        [Import]
        private ToolsRibbonGroupViewModel ViewModel
        {
            get { return this.DataContext as ToolsRibbonGroupViewModel; }
            set { this.DataContext = value; }
        }
    }

    /// <summary>
    /// Logic for toolbar view model
    /// </summary>
    [Export]
    public class ToolsRibbonGroupViewModel : ToolsRibbonGroupBaseViewModel
    {
        /// <summary>
        /// Filled by MEF directly on the field, so the property setter and its change notification
        /// are bypassed on import.
        /// </summary>
        [Import]
        private IModuleCommunicationInfo _ModuleCommunication;

        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return this._ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value, "ModuleCommunication"); }
        }

        public System.Windows.Input.ICommand CommunicationsCommand { get; private set; }
        /// <summary>
        /// ViewModel constructor
        /// </summary>
        [ImportingConstructor]
        public ToolsRibbonGroupViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            CommunicationsCommand = new DmcLib.Wpf.Commands.RelayCommand(ShowCommunicationsScreen);
        }

        /// <summary>
        /// ViewModel constructor for design-time data binding
        /// </summary>
        public ToolsRibbonGroupViewModel()
            : base(null)
        {
        }

        /// <summary>
        /// Finds the workspace region by name; First throws if no region with that name is
        /// registered.
        /// </summary>
        private void ShowCommunicationsScreen(object obj)
        {
            var topRegion = RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString());


            var xx = ServiceLocator.Current.GetInstance<CommunicationEvdr0201Screen>();
            if (xx != null)
            {
                // Registers the screen type only when the located instance is not yet among the
                // region's views, so later clicks just navigate.
                if (!topRegion.Views.Contains(xx))
                {
                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(CommunicationEvdr0201Screen));
                }

                // The target is the control's Name plus "Screen": a control named Communication
                // gives the relative URI CommunicationScreen.
                RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new System.Uri(string.Format("{0}Screen", xx.Name), System.UriKind.Relative));
            }
        }

        public string hardwareID { get { return "ExDR-0201"; } }
    }
}
