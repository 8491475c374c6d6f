// Stand-in for Prism 4's AutoPopulateRegionBehavior, written for this project; members as the project calls them.
using System;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions.Behaviors
{
    /// <summary>
    /// When attached to a new region, adds a view of every type registered for the region's name
    /// in the IRegionViewRegistry (views made by the ServiceLocator; one already there is not added again).
    /// </summary>
    public class AutoPopulateRegionBehavior : RegionBehavior
    {
        /// <summary>The key under which the bootstrapper adds this behaviour to the defaults.</summary>
        public const string BehaviorKey = "AutoPopulate";

        private readonly IRegionViewRegistry registry;

        public AutoPopulateRegionBehavior(IRegionViewRegistry registry)
        {
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));
        }

        protected override void OnAttach()
        {
            foreach (Type viewType in registry.GetViewTypes(Region.Name))
            {
                object view = ServiceLocator.Current.GetInstance(viewType);
                if (!Region.Views.Contains(view))
                    Region.Add(view);
            }
        }
    }
}
