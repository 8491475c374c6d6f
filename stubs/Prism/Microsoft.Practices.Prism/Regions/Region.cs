// Stand-in for Prism 4's Region, SingleActiveRegion and AllActiveRegion, written for this project;
// members as the project calls them.
using System;
using System.Linq;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// A region: its views, ordered by ViewSortHint, and which of them are active. A region adapter
    /// shows them in a control; this class itself knows nothing of WPF controls.
    /// </summary>
    public class Region : IRegion
    {
        private readonly ViewsCollection views = new ViewsCollection();
        private readonly ViewsCollection activeViews = new ViewsCollection();

        public Region()
        {
            NavigationService = new RegionNavigationService(this);
            Behaviors = new RegionBehaviorCollection(this);
        }

        public string Name { get; set; }

        public IViewsCollection Views => views;

        public IViewsCollection ActiveViews => activeViews;

        public IRegionNavigationService NavigationService { get; private set; }

        public IRegionBehaviorCollection Behaviors { get; private set; }

        public IRegionManager RegionManager { get; set; }

        public virtual void Add(object view)
        {
            if (view == null)
                throw new ArgumentNullException(nameof(view));
            if (views.Contains(view))
                throw new InvalidOperationException($"The view is already in region '{Name}'.");

            // Insert after every view whose hint sorts before or equal to this one's.
            string hint = SortHint(view);
            int index = 0;
            while (index < views.Count && string.CompareOrdinal(SortHint(views[index]), hint) <= 0)
                index++;
            views.Insert(index, view);
        }

        public virtual void Remove(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));

            Deactivate(view);
            views.Remove(view);
        }

        public virtual void Activate(object view)
        {
            if (!views.Contains(view))
                throw new ArgumentException($"The view is not in region '{Name}'.", nameof(view));

            if (!activeViews.Contains(view))
                activeViews.Insert(activeViews.Count, view);
        }

        public virtual void Deactivate(object view)
        {
            if (activeViews.Contains(view))
                activeViews.Remove(view);
        }

        private static string SortHint(object view)
        {
            var attribute = (ViewSortHintAttribute)view.GetType()
                .GetCustomAttributes(typeof(ViewSortHintAttribute), true).FirstOrDefault();
            return attribute?.Hint ?? string.Empty;
        }
    }

    /// <summary>At most one view active at a time (content hosts, selectors).</summary>
    public class SingleActiveRegion : Region
    {
        public override void Activate(object view)
        {
            object current = ActiveViews.FirstOrDefault();
            if (current != null && current != view)
                Deactivate(current);

            base.Activate(view);
        }
    }

    /// <summary>Every view is active from the moment it is added (items hosts).</summary>
    public class AllActiveRegion : Region
    {
        public override void Add(object view)
        {
            base.Add(view);
            Activate(view);
        }
    }
}
