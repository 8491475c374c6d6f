// Stand-in for Prism 4's RegionManager, written for this project; members as the project calls them.
using System.Windows;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Holds the regions (IRegionManager), and carries the attached properties XAML uses:
    /// RegionName marks a control as a region host; RegionManager, set on the shell, is the manager
    /// the hosts below it register their regions with. A host gets its region as soon as a manager
    /// is found up its logical/visual tree: at once, when UpdateRegions() runs, or when it is Loaded.
    /// </summary>
    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty = DependencyProperty.RegisterAttached(
            "RegionName", typeof(string), typeof(RegionManager), new PropertyMetadata(null, OnRegionNameChanged));

        public static readonly DependencyProperty RegionManagerProperty = DependencyProperty.RegisterAttached(
            "RegionManager", typeof(IRegionManager), typeof(RegionManager), new PropertyMetadata(null));

        public RegionManager()
        {
            Regions = new RegionCollection(this);
        }

        public IRegionCollection Regions { get; private set; }

        public static void SetRegionName(DependencyObject regionTarget, string regionName)
        {
            regionTarget.SetValue(RegionNameProperty, regionName);
        }

        public static string GetRegionName(DependencyObject regionTarget)
        {
            return (string)regionTarget.GetValue(RegionNameProperty);
        }

        public static void SetRegionManager(DependencyObject target, IRegionManager value)
        {
            target.SetValue(RegionManagerProperty, value);
        }

        public static IRegionManager GetRegionManager(DependencyObject target)
        {
            return (IRegionManager)target.GetValue(RegionManagerProperty);
        }

        /// <summary>Creates the regions of all hosts still waiting for a region manager that now have one.</summary>
        public static void UpdateRegions()
        {
            RegionHostBinder.CreatePendingRegions();
        }

        private static void OnRegionNameChanged(DependencyObject host, DependencyPropertyChangedEventArgs e)
        {
            if (!string.IsNullOrEmpty(e.NewValue as string))
                RegionHostBinder.AddHost(host);
        }
    }
}
