/*
 * Starts a new panel project from the chosen panel type. The command sets the button count on the
 * shared project data and refreshes it. It then makes sure the navigation, ribbon, status bar and
 * information views are registered in their Prism regions, navigates those regions and selects the
 * ribbon tab. MEF fills RegionManager only after construction, so the command must not run before
 * composition.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;

using AlmeTro.Infrastructure;

using DmcLib.Events;
using DmcLib.Wpf.Commands;

using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
    [Export]
    public class NewMITEZAViewModel : MITEZAWorkspaceBaseViewModel
    {
        #region Private Variables

        private IRegionManager _RegionManager;
        private ICommand _OpenNewProjectCommand;

        #endregion
        #region Public Properties

        /// <summary>
        /// MEF sets this after the constructor runs, and OpenNewProject relies on it, so it stays
        /// null until composition finishes.
        /// </summary>
        [Import]
        public IRegionManager RegionManager
        {
            get { return this._RegionManager; }
            private set { this.SetProperty(ref _RegionManager, value); }
        }

        public ICommand OpenNewProjectCommand
        {
            get { return _OpenNewProjectCommand; }
            private set { _OpenNewProjectCommand = value; }
        }

        #endregion
        #region Constructors

        public NewMITEZAViewModel()
        {
            // The command parameter arrives as projectType, so a view binds the panel type as its
            // CommandParameter.
            this.OpenNewProjectCommand = new RelayCommand(OpenNewProject);
        }

        #endregion
        #region Eventhandlers

        private void OpenNewProject(object projectType)
        {
            // The if covers only the switch: a parameter of any other type leaves the button count
            // unchanged but still refreshes and navigates.
            if (projectType is MITEZAProjectTypes)
                switch ((MITEZAProjectTypes) projectType)
                {
                    case MITEZAProjectTypes.FourButtonPanel:
                        this.ProjectData.Buttons.Number = 4;
                        break;
                    case MITEZAProjectTypes.FiveButtonPanel:
                        this.ProjectData.Buttons.Number = 5;
                        break;
                    case MITEZAProjectTypes.SixButtonPanel:
                        this.ProjectData.Buttons.Number = 6;
                        break;
                    case MITEZAProjectTypes.SevenButtonPanel:
                        this.ProjectData.Buttons.Number = 7;
                        break;
                    case MITEZAProjectTypes.EightButtonPanel:
                        this.ProjectData.Buttons.Number = 8;
                        break;
                    // An enum value with no case here, such as a cast integer, stops the method
                    // before anything is refreshed or navigated.
                    default:
                        throw new ArgumentOutOfRangeException("projectType");
                }

            this.ProjectData.ProjectRefresh();

            var infoScreen = ServiceLocator.Current.GetInstance<InformationScreen>();
            // First throws if no region is named WorkspaceRegion. The views are registered only while
            // that region does not yet hold the located info screen, so a second new project skips
            // registration.
            if (
                !
                    (this.RegionManager.Regions.First(r => r.Name == PrismRegions.WorkspaceRegion.ToString()).Views.Contains(infoScreen)))
            {
                this.RegionManager.RegisterViewWithRegion(PrismRegions.NavigationRegion.ToString(), typeof(NavigationPane));
                this.RegionManager.RegisterViewWithRegion(PrismRegions.RibbonRegion.ToString(), typeof(RibbonTab));
                this.RegionManager.RegisterViewWithRegion(PrismRegions.StatusRegion.ToString(), typeof(StatusBar));
                this.RegionManager.RegisterViewWithRegion(PrismRegions.WorkspaceRegion.ToString(), typeof(InformationScreen));
            }

            this.RegionManager.RequestNavigate(PrismRegions.NavigationRegion.ToString(), new Uri("NavigationPane", UriKind.Relative));
            this.RegionManager.RequestNavigate(PrismRegions.StatusRegion.ToString(), new Uri("StatusBar", UriKind.Relative));
            // The workspace target is built from the screen's name: a Name of "Information" gives
            // the URI "InformationScreen".
            this.RegionManager.RequestNavigate(PrismRegions.WorkspaceRegion.ToString(), new Uri(infoScreen.Name + "Screen", UriKind.Relative));

            var ribbonTab = ServiceLocator.Current.GetInstance<RibbonTab>();
            if (ribbonTab != null) ribbonTab.IsSelected = true;
        }

        #endregion
    }
}
