// Stand-in for Prism 4's IRegionBehaviorFactory and RegionBehaviorFactory, written for this project;
// members as the project calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// The default behaviours every new region gets: keys in the order they were added.
    /// Enumerating gives the keys.
    /// </summary>
    public interface IRegionBehaviorFactory : IEnumerable<string>
    {
        void AddIfMissing(string behaviorKey, Type behaviorType);

        bool ContainsKey(string behaviorKey);

        /// <summary>A new behaviour instance for that key.</summary>
        IRegionBehavior CreateFromKey(string key);
    }

    /// <summary>
    /// Creates behaviours through ServiceLocator.Current.GetInstance(type), so the container builds
    /// them and fills their imports (a behaviour type should therefore be a non-shared export).
    /// </summary>
    public class RegionBehaviorFactory : IRegionBehaviorFactory
    {
        private readonly List<KeyValuePair<string, Type>> behaviorTypes = new List<KeyValuePair<string, Type>>();

        public void AddIfMissing(string behaviorKey, Type behaviorType)
        {
            if (behaviorKey == null)
                throw new ArgumentNullException(nameof(behaviorKey));
            if (behaviorType == null)
                throw new ArgumentNullException(nameof(behaviorType));
            if (!typeof(IRegionBehavior).IsAssignableFrom(behaviorType))
                throw new ArgumentException($"{behaviorType.FullName} does not implement IRegionBehavior.", nameof(behaviorType));

            if (!ContainsKey(behaviorKey))
                behaviorTypes.Add(new KeyValuePair<string, Type>(behaviorKey, behaviorType));
        }

        public bool ContainsKey(string behaviorKey) => behaviorTypes.Any(b => b.Key == behaviorKey);

        public IRegionBehavior CreateFromKey(string key)
        {
            if (!ContainsKey(key))
                throw new KeyNotFoundException($"No region behaviour is registered under key '{key}'.");

            Type type = behaviorTypes.First(b => b.Key == key).Value;
            return (IRegionBehavior)ServiceLocator.Current.GetInstance(type);
        }

        public IEnumerator<string> GetEnumerator() => behaviorTypes.Select(b => b.Key).ToList().GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
