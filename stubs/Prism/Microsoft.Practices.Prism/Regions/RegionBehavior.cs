// Stand-in for Prism 4's IRegionBehavior, RegionBehavior and a region's behaviour collection,
// written for this project; members as the project calls them.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>Extra work attached to a region when it is created (e.g. filling it with views).</summary>
    public interface IRegionBehavior
    {
        IRegion Region { get; set; }

        void Attach();
    }

    public abstract class RegionBehavior : IRegionBehavior
    {
        public IRegion Region { get; set; }

        public void Attach()
        {
            OnAttach();
        }

        protected abstract void OnAttach();
    }

    /// <summary>The behaviours attached to one region, by key.</summary>
    public interface IRegionBehaviorCollection
    {
        /// <summary>Gives the behaviour this region and attaches it.</summary>
        void Add(string key, IRegionBehavior regionBehavior);

        bool ContainsKey(string key);
    }

    internal sealed class RegionBehaviorCollection : IRegionBehaviorCollection
    {
        private readonly IRegion region;
        private readonly Dictionary<string, IRegionBehavior> behaviors = new Dictionary<string, IRegionBehavior>();

        internal RegionBehaviorCollection(IRegion region)
        {
            this.region = region;
        }

        public void Add(string key, IRegionBehavior regionBehavior)
        {
            if (regionBehavior == null)
                throw new ArgumentNullException(nameof(regionBehavior));
            if (behaviors.ContainsKey(key))
                throw new ArgumentException($"The region already has a behaviour with key '{key}'.", nameof(key));

            behaviors.Add(key, regionBehavior);
            regionBehavior.Region = region;
            regionBehavior.Attach();
        }

        public bool ContainsKey(string key) => behaviors.ContainsKey(key);
    }
}
