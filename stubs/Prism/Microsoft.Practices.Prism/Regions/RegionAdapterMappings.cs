// Stand-in for Prism 4's IRegionAdapter and RegionAdapterMappings, written for this project;
// members as the project calls them.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>Makes a region for a host control and keeps the control showing the region's views.</summary>
    public interface IRegionAdapter
    {
        IRegion Initialize(object regionTarget, string regionName);
    }

    /// <summary>Which adapter serves which control type; a control uses the mapping of its nearest mapped base type.</summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null)
                throw new ArgumentNullException(nameof(controlType));
            if (adapter == null)
                throw new ArgumentNullException(nameof(adapter));
            if (mappings.ContainsKey(controlType))
                throw new InvalidOperationException($"A region adapter is already mapped to {controlType.Name}.");

            mappings.Add(controlType, adapter);
        }

        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                if (mappings.TryGetValue(type, out IRegionAdapter adapter))
                    return adapter;
            }
            throw new KeyNotFoundException($"No region adapter is mapped to {controlType.Name} or a base type of it.");
        }
    }
}
