// Stand-in for Prism 4's IRegionManager extension methods, written for this project; members as the project calls them.
using System;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public static class RegionManagerExtensions
    {
        /// <summary>
        /// Records the view type for the region in the IRegionViewRegistry, so the region gets a view of
        /// it when it is created and RequestNavigate can make one. If the region exists already, a view
        /// (ServiceLocator.Current.GetInstance(viewType)) is added to it now, unless it is there already.
        /// </summary>
        public static IRegionManager RegisterViewWithRegion(this IRegionManager regionManager, string regionName, Type viewType)
        {
            if (regionManager == null)
                throw new ArgumentNullException(nameof(regionManager));

            ServiceLocator.Current.GetInstance<IRegionViewRegistry>().RegisterViewWithRegion(regionName, viewType);

            if (regionManager.Regions.ContainsRegionWithName(regionName))
            {
                IRegion region = regionManager.Regions[regionName];
                object view = ServiceLocator.Current.GetInstance(viewType);
                if (!region.Views.Contains(view))
                    region.Add(view);
            }
            return regionManager;
        }

        /// <summary>
        /// Navigates the named region to the view whose type name is the URI ("IntroScreen"); see
        /// RegionNavigationService. Nothing happens if the manager has no region of that name.
        /// </summary>
        public static void RequestNavigate(this IRegionManager regionManager, string regionName, Uri source)
        {
            if (regionManager == null)
                throw new ArgumentNullException(nameof(regionManager));

            if (regionManager.Regions.ContainsRegionWithName(regionName))
                regionManager.Regions[regionName].NavigationService.RequestNavigate(source);
        }
    }
}
