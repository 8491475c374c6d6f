/*
 * Backs the tools ribbon group with a command that opens the communication screen in the workspace
 * region. If needed, it first registers the screen with that region, then navigates to it.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    [Export]
    public class ToolsRibbonGroupViewModel : ToolsRibbonGroupBaseViewModel
    {
        #region Private fields
        /// <summary>
        /// MEF fills the field directly, bypassing SetProperty, so the import raises no change
        /// notification.
        /// </summary>
        [Import]
        private IModuleCommunicationInfo _ModuleCommunication;
        #endregion

        #region Public properties
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        public ICommand CommunicationsCommand { get; private set; }
        #endregion

        #region Constructors
        [ImportingConstructor]
        public ToolsRibbonGroupViewModel(IRegionManager regionManager)
            : base(regionManager)
        {
            CommunicationsCommand = new RelayCommand(ShowCommunicationsScreen);
        }

        /// <summary>
        /// Creates no CommunicationsCommand, so the property stays null for this instance.
        /// </summary>
        public ToolsRibbonGroupViewModel()
            : base(null)
        {
        }
        #endregion

        #region Private methods
        private void ShowCommunicationsScreen(object obj)
        {
            // First throws if no region has the workspace name, so the workspace region must
            // already exist when the command runs.
            var region = RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString());
            var communicationEcuxxxxScreen = ServiceLocator.Current.GetInstance<CommunicationEcuxxxxScreen>();

            if (communicationEcuxxxxScreen != null)
            {
                // Add screen to the region
                if(!region.Views.Contains(communicationEcuxxxxScreen))
                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(CommunicationEcuxxxxScreen));

                // Set the selected screen
                RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen", communicationEcuxxxxScreen.Name), UriKind.Relative));
            }
        }
        #endregion

        public string hardwareID
        {
            // Fixed identifier string, the same whatever device is connected.
            get { return "ExDR-0201A"; }
        }
    }
}
