// Stand-in for Prism 4's IRegion, IViewsCollection, IRegionManager and IRegionCollection,
// written for this project; members as the project calls them.
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>A named place in the shell that holds views; some of them are active (shown).</summary>
    public interface IRegion
    {
        string Name { get; }
        IViewsCollection Views { get; }
        IViewsCollection ActiveViews { get; }
        IRegionNavigationService NavigationService { get; }
        IRegionBehaviorCollection Behaviors { get; }

        /// <summary>The manager whose Regions hold this region (set when it is added there).</summary>
        IRegionManager RegionManager { get; set; }

        void Add(object view);
        void Remove(object view);
        void Activate(object view);
    }

    /// <summary>
    /// A region's views, in display order. Enumerating gives a snapshot, so a caller may remove
    /// views from the region inside a foreach over this collection.
    /// </summary>
    public interface IViewsCollection : IEnumerable<object>, INotifyCollectionChanged
    {
        bool Contains(object value);
    }

    public interface IRegionManager
    {
        IRegionCollection Regions { get; }
    }

    /// <summary>The regions of a manager, by name.</summary>
    public interface IRegionCollection : IEnumerable<IRegion>
    {
        /// <summary>The region with that name; KeyNotFoundException if there is none.</summary>
        IRegion this[string regionName] { get; }

        bool ContainsRegionWithName(string regionName);

        void Add(IRegion region);
    }
}
