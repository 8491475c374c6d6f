// Stand-in for Prism 4's region adapters (RegionAdapterBase, ContentControlRegionAdapter,
// ItemsControlRegionAdapter, SelectorRegionAdapter), written for this project; members as the project calls them.
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Makes the region and hands it to Adapt. The adapters keep WPF types out of every signature,
    /// base type and captured variable (hosts are passed as object and cast where used), so this
    /// assembly's types load, and MEF can scan it, where PresentationFramework is missing (Mono).
    /// </summary>
    public abstract class RegionAdapterBase : IRegionAdapter
    {
        public IRegion Initialize(object regionTarget, string regionName)
        {
            if (regionTarget == null)
                throw new ArgumentNullException(nameof(regionTarget));

            Region region = CreateRegion();
            region.Name = regionName;
            Adapt(region, regionTarget);
            return region;
        }

        protected abstract Region CreateRegion();

        protected abstract void Adapt(IRegion region, object host);
    }

    /// <summary>
    /// A ContentControl shows the region's active view as its Content. Content written in XAML
    /// becomes the first view. When no view is active, the first view is activated.
    /// </summary>
    public class ContentControlRegionAdapter : RegionAdapterBase
    {
        protected override Region CreateRegion() => new SingleActiveRegion();

        protected override void Adapt(IRegion region, object host)
        {
            object declared = ((ContentControl)host).Content;
            ((ContentControl)host).Content = null;
            if (declared != null)
                region.Add(declared);

            region.ActiveViews.CollectionChanged += (sender, e) => ((ContentControl)host).Content = region.ActiveViews.FirstOrDefault();
            region.Views.CollectionChanged += (sender, e) => ActivateFirstIfNoneActive(region);
            ActivateFirstIfNoneActive(region);
        }

        private static void ActivateFirstIfNoneActive(IRegion region)
        {
            object first = region.Views.FirstOrDefault();
            if (first != null && !region.ActiveViews.Any())
                region.Activate(first);
        }
    }

    /// <summary>
    /// An ItemsControl shows every view of the region as an item (ItemsSource is the region's views).
    /// Items written in XAML are moved into the region as its first views.
    /// </summary>
    public class ItemsControlRegionAdapter : RegionAdapterBase
    {
        protected override Region CreateRegion() => new AllActiveRegion();

        protected override void Adapt(IRegion region, object host)
        {
            MoveItemsIntoRegion(region, host);
        }

        internal static void MoveItemsIntoRegion(IRegion region, object host)
        {
            var itemsControl = (ItemsControl)host;
            if (itemsControl.ItemsSource != null)
                throw new InvalidOperationException($"The ItemsSource of region host '{region.Name}' is already set; a host may only hold items written in XAML.");

            object[] declared = itemsControl.Items.Cast<object>().ToArray();
            itemsControl.Items.Clear();
            foreach (object item in declared)
                region.Add(item);

            itemsControl.ItemsSource = region.Views;
        }
    }

    /// <summary>
    /// A Selector (e.g. the Ribbon) shows every view as an item, and its selected item is the region's
    /// single active view: selecting an item activates it, activating a view selects it.
    /// Items written in XAML are moved into the region; one selected there stays selected.
    /// </summary>
    public class SelectorRegionAdapter : RegionAdapterBase
    {
        protected override Region CreateRegion() => new SingleActiveRegion();

        protected override void Adapt(IRegion region, object host)
        {
            object selected = ((Selector)host).SelectedItem;
            ItemsControlRegionAdapter.MoveItemsIntoRegion(region, host);

            void OnSelectionChanged(object sender, EventArgs args)
            {
                var e = (SelectionChangedEventArgs)args;
                if (e.OriginalSource != host)
                    return; // bubbled up from a selector inside one of the views

                foreach (object item in e.AddedItems)
                {
                    if (region.Views.Contains(item) && !region.ActiveViews.Contains(item))
                        region.Activate(item);
                }
            }
            ((Selector)host).SelectionChanged += OnSelectionChanged;

            region.ActiveViews.CollectionChanged += (sender, e) =>
            {
                object active = region.ActiveViews.FirstOrDefault();
                if (active != null && !Equals(((Selector)host).SelectedItem, active))
                    ((Selector)host).SelectedItem = active;
            };

            if (selected != null && region.Views.Contains(selected))
                region.Activate(selected);
        }
    }
}
