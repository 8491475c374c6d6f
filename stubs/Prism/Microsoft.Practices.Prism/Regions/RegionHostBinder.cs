// Stand-in for Prism 4's delayed region creation, written for this project: turns controls that carry
// RegionManager.RegionName into regions (WPF side; the region logic itself is in Region).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Microsoft.Practices.ServiceLocation;

namespace Microsoft.Practices.Prism.Regions
{
    internal static class RegionHostBinder
    {
        // Hosts whose region is not created yet (XAML sets RegionName before the host is in the tree).
        private static readonly List<WeakReference> pendingHosts = new List<WeakReference>();

        internal static void AddHost(DependencyObject host)
        {
            if (pendingHosts.Any(r => r.Target == host))
                return;

            pendingHosts.Add(new WeakReference(host));
            if (host is FrameworkElement element)
                element.Loaded += new RoutedEventHandler(OnHostLoaded);
            CreatePendingRegions();
        }

        internal static void CreatePendingRegions()
        {
            // Find every waiting host's manager before creating any region: creating an items region
            // moves the XAML items out of their control, which cuts the logical path of hosts inside them.
            var ready = new List<KeyValuePair<DependencyObject, IRegionManager>>();
            foreach (WeakReference reference in pendingHosts.ToList())
            {
                if (!(reference.Target is DependencyObject host))
                {
                    pendingHosts.Remove(reference);
                    continue;
                }

                IRegionManager manager = FindRegionManager(host);
                if (manager != null)
                {
                    pendingHosts.Remove(reference);
                    ready.Add(new KeyValuePair<DependencyObject, IRegionManager>(host, manager));
                }
            }
            if (ready.Count == 0)
                return;

            // Create and register all the regions first, then fill them through their behaviours, so a
            // view made by a behaviour finds every region of the shell already registered.
            var mappings = ServiceLocator.Current.GetInstance<RegionAdapterMappings>();
            var regions = new List<IRegion>();
            foreach (KeyValuePair<DependencyObject, IRegionManager> entry in ready)
            {
                DependencyObject host = entry.Key;
                if (host is FrameworkElement element)
                    element.Loaded -= new RoutedEventHandler(OnHostLoaded);

                IRegion region = mappings.GetMapping(host.GetType()).Initialize(host, RegionManager.GetRegionName(host));
                entry.Value.Regions.Add(region);
                regions.Add(region);
            }

            var behaviorFactory = ServiceLocator.Current.GetInstance<IRegionBehaviorFactory>();
            foreach (IRegion region in regions)
            {
                foreach (string key in behaviorFactory)
                {
                    if (!region.Behaviors.ContainsKey(key))
                        region.Behaviors.Add(key, behaviorFactory.CreateFromKey(key));
                }
            }
        }

        // EventArgs rather than RoutedEventArgs, and explicit 'new RoutedEventHandler' (which the compiler does
        // not cache in a static field), keep PresentationCore out of this class's signatures and fields, so the
        // assembly's types load where PresentationCore is missing (see RegionAdapterBase).
        private static void OnHostLoaded(object sender, EventArgs e)
        {
            CreatePendingRegions();
        }

        private static IRegionManager FindRegionManager(DependencyObject element)
        {
            for (DependencyObject current = element; current != null; current = GetParent(current))
            {
                IRegionManager manager = RegionManager.GetRegionManager(current);
                if (manager != null)
                    return manager;
            }
            return null;
        }

        private static DependencyObject GetParent(DependencyObject element)
        {
            DependencyObject parent = LogicalTreeHelper.GetParent(element);
            if (parent == null && (element is Visual || element is Visual3D))
                parent = VisualTreeHelper.GetParent(element);
            return parent;
        }
    }
}
