// Stand-in for Prism 4's region collection of a RegionManager, written for this project;
// members as the project calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds the manager's regions by unique, non-empty name and sets each added region's
    /// RegionManager to the owner; unlike Prism's, this stub has no Remove and raises no
    /// CollectionChanged.
    /// </summary>
    internal sealed class RegionCollection : IRegionCollection
    {
        private readonly IRegionManager owner;
        private readonly List<IRegion> regions = new List<IRegion>();

        internal RegionCollection(IRegionManager owner)
        {
            this.owner = owner;
        }

        public IRegion this[string regionName]
        {
            get
            {
                IRegion region = Find(regionName);
                if (region == null)
                    throw new KeyNotFoundException($"The region manager does not contain the region '{regionName}'.");
                return region;
            }
        }

        public bool ContainsRegionWithName(string regionName) => Find(regionName) != null;

        public void Add(IRegion region)
        {
            if (region == null)
                throw new ArgumentNullException(nameof(region));
            if (string.IsNullOrEmpty(region.Name))
                throw new InvalidOperationException("A region needs a name before it is added to a region manager.");
            if (ContainsRegionWithName(region.Name))
                throw new ArgumentException($"A region named '{region.Name}' is already registered.", nameof(region));

            region.RegionManager = owner;
            regions.Add(region);
        }

        public IEnumerator<IRegion> GetEnumerator() => regions.ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IRegion Find(string regionName) => regions.FirstOrDefault(r => r.Name == regionName);
    }
}
