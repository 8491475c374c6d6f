/*
 * Base for navigation-pane view models that react when the workspace region navigates. The
 * constructor subscribes to that region's Navigated event, and each navigation passes the first
 * active workspace view to the subclass through WorkPaneChanged if that view is a UserControl.
 */
using System.Linq;
using System.Windows.Controls;
using DmcLib.Events;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    /// <summary>
    /// Base ViewModel used to ensure that each navigation view has appropriate property events
    /// </summary>
    public abstract class NavigationBaseViewModel : NotifyPropertyChanged, IViewModel
    {
        private IRegionManager _RegionManager;

        public IRegionManager RegionManager
        {
            get
            {
                return _RegionManager;
            }
            private set
            {
                SetProperty(ref _RegionManager, value);
            }
        }

        protected NavigationBaseViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;

            // With no region manager, or no workspace region, nothing is subscribed and
            // WorkPaneChanged is never called.
            if(regionManager != null && regionManager.Regions[PrismRegions.WorkspaceRegion.ToString()] != null)
                regionManager.Regions[PrismRegions.WorkspaceRegion.ToString()].NavigationService.Navigated += NavigationServiceOnNavigated;
        }

        protected void NavigationServiceOnNavigated(object sender, RegionNavigationEventArgs regionNavigationEventArgs)
        {
            IRegion workspaceRegion = RegionManager.Regions[PrismRegions.WorkspaceRegion.ToString()];
            if (workspaceRegion == null)
            {
                return;
            }

            // Only the first active view is considered, and an active view that is not a
            // UserControl is ignored.
            UserControl currentWorkPane = workspaceRegion.ActiveViews.First() as UserControl;

            if (currentWorkPane != null)
                WorkPaneChanged(currentWorkPane);
        }

        protected abstract void WorkPaneChanged(UserControl newPane);
    }
}
