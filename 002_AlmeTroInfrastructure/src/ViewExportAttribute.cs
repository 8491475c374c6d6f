using System;
using System.ComponentModel.Composition;

namespace AlmeTro.Infrastructure
{
    /// <summary>
    /// Exports a view together with the name of the region it belongs to; AutoPopulateExportedViewsBehavior adds it there.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    [MetadataAttribute]
    public class ViewExportAttribute : ExportAttribute, IViewRegionRegistration
    {
        public ViewExportAttribute()
            : base(typeof(object))
        {
        }

        public string RegionName { get; set; }
    }
}
