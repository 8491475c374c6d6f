// Stand-in for Prism 4's region navigation (IRegionNavigationService, RegionNavigationService,
// RegionNavigationEventArgs), written for this project; members as the project calls them.
using System;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegionNavigationService
    {
        IRegion Region { get; }

        /// <summary>Raised after a navigation made a view the region's active view.</summary>
        event EventHandler<RegionNavigationEventArgs> Navigated;

        void RequestNavigate(Uri target);
    }

    public class RegionNavigationEventArgs : EventArgs
    {
        public RegionNavigationEventArgs(IRegion region, Uri uri)
        {
            Region = region;
            Uri = uri;
        }

        public IRegion Region { get; private set; }

        public Uri Uri { get; private set; }
    }

    /// <summary>
    /// Navigates a region to a view named by its type's short name ("IntroScreen"): the view already
    /// in the region with that type name, or else a new one of a type registered for the region
    /// (IRegionViewRegistry) with that name, made by the ServiceLocator. The view is activated and
    /// Navigated is raised. If no view matches, nothing changes and Navigated is not raised.
    /// </summary>
    public class RegionNavigationService : IRegionNavigationService
    {
        public RegionNavigationService(IRegion region)
        {
            Region = region;
        }

        public IRegion Region { get; private set; }

        public event EventHandler<RegionNavigationEventArgs> Navigated;

        public void RequestNavigate(Uri target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));

            string viewName = target.OriginalString.Split('?')[0];
            object view = Region.Views.FirstOrDefault(v => v.GetType().Name == viewName)
                          ?? CreateRegisteredView(viewName);
            if (view == null)
                return;

            if (!Region.Views.Contains(view))
                Region.Add(view);
            Region.Activate(view);

            Navigated?.Invoke(this, new RegionNavigationEventArgs(Region, target));
        }

        private object CreateRegisteredView(string viewName)
        {
            var registry = ServiceLocator.Current.GetInstance<IRegionViewRegistry>();
            Type viewType = registry.GetViewTypes(Region.Name).FirstOrDefault(t => t.Name == viewName);
            return viewType == null ? null : ServiceLocator.Current.GetInstance(viewType);
        }
    }
}
