// Stand-in for Prism 4 MEF extensions' region service exports, written for this project: the region
// services of Microsoft.Practices.Prism, exported to MEF (Shared, one per container) so parts can import them.
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Prism.Regions.Behaviors;

namespace Microsoft.Practices.Prism.MefExtensions.Regions
{
    [Export(typeof(IRegionManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionManager : RegionManager
    {
    }

    [Export(typeof(IRegionViewRegistry))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionViewRegistry : RegionViewRegistry
    {
    }

    [Export(typeof(IRegionBehaviorFactory))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionBehaviorFactory : RegionBehaviorFactory
    {
    }

    [Export(typeof(RegionAdapterMappings))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class MefRegionAdapterMappings : RegionAdapterMappings
    {
    }

    /// <summary>A new AutoPopulateRegionBehavior for each region, with the container's view registry.</summary>
    [Export(typeof(AutoPopulateRegionBehavior))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MefAutoPopulateRegionBehavior : AutoPopulateRegionBehavior
    {
        [ImportingConstructor]
        public MefAutoPopulateRegionBehavior(IRegionViewRegistry registry)
            : base(registry)
        {
        }
    }
}
