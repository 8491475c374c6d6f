/*
 * Fills a Prism region with the MEF-exported views whose registration metadata names that region.
 * Views are added when the behavior attaches and again whenever imports are satisfied or
 * recomposed, and a view already in the region is skipped, so the two paths can overlap without
 * adding a view twice.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Infrastructure
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export(typeof (AutoPopulateExportedViewsBehavior))]
    public class AutoPopulateExportedViewsBehavior : RegionBehavior, IPartImportsSatisfiedNotification
    {
        protected override void OnAttach()
        {
            AddRegisteredViews();
        }

        [ImportMany(AllowRecomposition = true)]
        public Lazy<object, IViewRegionRegistration>[] RegisteredViews { get; set; }

        #region IPartImportsSatisfiedNotification Members
        public void OnImportsSatisfied()
        {
            AddRegisteredViews();
        }
        #endregion

        private void AddRegisteredViews()
        {
            // Imports can be satisfied before the behavior is attached, when there is no region to
            // fill yet; OnAttach runs the same pass later.
            if (Region != null)
            {
                foreach (var viewRegistration in RegisteredViews)
                {
                    if (viewRegistration.Metadata.RegionName == Region.Name)
                    {
                        // Reading Value creates the lazy export only for registrations aimed at
                        // this region.
                        object view = viewRegistration.Value;

                        if (!Region.Views.Contains(view))
                        {
                            Region.Add(view);
                        }
                    }
                }
            }
        }
    }
}
