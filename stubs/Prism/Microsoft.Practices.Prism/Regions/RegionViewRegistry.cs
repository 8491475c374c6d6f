// Stand-in for Prism 4's IRegionViewRegistry and RegionViewRegistry, written for this project;
// members as the project calls them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>Remembers which view types belong in which region (by region name).</summary>
    public interface IRegionViewRegistry
    {
        void RegisterViewWithRegion(string regionName, Type viewType);

        /// <summary>The types registered for that region, in registration order.</summary>
        IEnumerable<Type> GetViewTypes(string regionName);
    }

    public class RegionViewRegistry : IRegionViewRegistry
    {
        private readonly Dictionary<string, List<Type>> viewTypes = new Dictionary<string, List<Type>>();

        public void RegisterViewWithRegion(string regionName, Type viewType)
        {
            if (regionName == null)
                throw new ArgumentNullException(nameof(regionName));
            if (viewType == null)
                throw new ArgumentNullException(nameof(viewType));

            if (!viewTypes.TryGetValue(regionName, out List<Type> types))
                viewTypes[regionName] = types = new List<Type>();
            if (!types.Contains(viewType))
                types.Add(viewType);
        }

        public IEnumerable<Type> GetViewTypes(string regionName)
        {
            return viewTypes.TryGetValue(regionName, out List<Type> types) ? types.ToList() : new List<Type>();
        }
    }
}
