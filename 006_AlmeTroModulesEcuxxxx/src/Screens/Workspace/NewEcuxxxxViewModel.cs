/*
 * Handles the command that opens a new project. It picks a target from the project type. Blank ECU
 * interfaces get the workspace InformationScreen. Every other type gets the configuration
 * ProjectScreen. For the chosen target it sets the navigation pane's mode, registers the region
 * views if the workspace region doesn't yet hold that screen instance, then requests navigation of
 * the navigation, status and workspace regions and selects the ribbon tab. RegionManager and
 * NavigationPane arrive through MEF property imports after construction, so the command must not
 * run before composition.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using AlmeTro.Infrastructure;
using Microsoft.Practices.Prism.Regions;
using DmcLib.Wpf.Commands;
using Microsoft.Practices.ServiceLocation;
using Telerik.Windows.Controls;
using DmcLib.Wpf;
using DmcLib;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    [Export]
    public class NewEcuxxxxViewModel : EcuxxxxWorkspaceBaseViewModel
    {
        #region Fields
        private IRegionManager _RegionManager;
        private NavigationPaneViewModel _NavigationPane;
        #endregion


        /// <summary>
        /// MEF assigns this through the private setter during composition; until then the backing
        /// field is null.
        /// </summary>
        [Import]
        public IRegionManager RegionManager
        {
            get { return _RegionManager; }
            private set { SetProperty(ref _RegionManager, value); }
        }

        [Import]
        public NavigationPaneViewModel NavigationPane
        {
            get { return _NavigationPane; }
            set { SetProperty(ref _NavigationPane, value); }
        }

        public ICommand OpenNewProjectCommand { get; private set; }

        /// <summary>
        /// Only the command is wired here, because imported properties are not yet set while the
        /// constructor runs.
        /// </summary>
        public NewEcuxxxxViewModel()
        {
            OpenNewProjectCommand = new RelayCommand(OpenNewProject);
        }

        /// <summary>
        /// projectType is the command parameter; it must be a boxed EcuxxxxProjectTypes value,
        /// otherwise the unboxing cast below throws.
        /// </summary>
        private void OpenNewProject(object projectType)
        {
            // >> cancel Edit
            ProjectData.ProjectRefresh();
            // << cancel Edit

            EcuxxxxProjectTypes type = (EcuxxxxProjectTypes)projectType;

            // Only BlankECUxxxxInterface takes this branch; every other enum value falls through
            // to the configuration branch.
            if (type == EcuxxxxProjectTypes.BlankECUxxxxInterface)
            {
                // WorkspaceNavigationPaneViewModel is called only while ConfigurationEnabled is
                // true; the else branch mirrors this with the opposite check.
                if (NavigationPane.ConfigurationEnabled)
                {
                    NavigationPane.WorkspaceNavigationPaneViewModel();
                }

                // The Contains test below matches only if the locator returns the same instance
                // the workspace region already holds.
                var informationScreen = ServiceLocator.Current.GetInstance<InformationScreen>();

                // Wenn der aktive InformationScreen nicht der Workspace ist, auf den gewechselt werden soll
                if (!RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString()).Views.Contains(informationScreen))
                {
                    // Runs only when the workspace region lacks this screen; the First lookup
                    // before it throws if no region carries the WorkspaceRegion name.
                    RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof(NavigationPane));
                    RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof(RibbonTab));
                    RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof(StatusBar));
                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
                }


                // Views are addressed by relative URIs of their names; the workspace URI appends
                // "Screen" to the screen's Name, so a Name of "Information" yields
                // "InformationScreen".
                RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
                RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
                RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen",informationScreen.Name),UriKind.Relative));
                
                //navigiert zum Tab des anderen Projekts
                RibbonTab otherRibbonTab = ServiceLocator.Current.GetInstance<RibbonTab>();
                // Selecting the resolved tab makes it the active ribbon tab after the regions have
                // been navigated.
                if (otherRibbonTab != null)
                    otherRibbonTab.IsSelected = true;
            }
            else
            {
                if (!NavigationPane.ConfigurationEnabled)
                {
                    NavigationPane.ConfigurationNavigationPaneViewModel();
                }

                // The fully qualified name picks the Configuration ProjectScreen type
                // specifically.
                var projectScreen = ServiceLocator.Current.GetInstance<AlmeTro.Modules.Ecuxxxx.Screens.Configuration.ProjectScreen>();

                // Wenn der aktive ProjektScreen nicht der Konfigurations-ProjektScreen ist, auf den gewechselt werden soll
                if (!RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString()).Views.Contains(projectScreen))
                {
                    RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof(NavigationPane));
                    RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof(RibbonTab));
                    RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof(StatusBar));
                    RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(AlmeTro.Modules.Ecuxxxx.Screens.Configuration.ProjectScreen));
                }

                // Same navigation sequence as the workspace branch, with the project screen's Name
                // forming the workspace URI.
                RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
                RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
                RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(string.Format("{0}Screen", projectScreen.Name), UriKind.Relative));

                //navigiert zum Tab des anderen Projekts
                RibbonTab otherRibbonTab = ServiceLocator.Current.GetInstance<RibbonTab>();
                if (otherRibbonTab != null)
                    otherRibbonTab.IsSelected = true;
            }
        }
    }
}
