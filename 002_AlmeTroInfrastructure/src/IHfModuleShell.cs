using System.Windows;

namespace AlmeTro.Infrastructure
{
    public enum PrismRegions
    {
        /// <summary>
        /// The ribbon Region.
        /// </summary>
        RibbonRegion,
        /// <summary>
        /// The navigation Region.
        /// </summary>
        NavigationRegion,
        /// <summary>
        /// The workspace Region.
        /// </summary>
        WorkspaceRegion,
        /// <summary>
        /// The selector Region.
        /// </summary>
        SelectorRegion,
        /// <summary>
        /// The tools Region.
        /// </summary>
        ToolsRegion,
        /// <summary>
        /// The status Region.
        /// </summary>
        StatusRegion,
        /// <summary>
        /// Unknown
        /// </summary>  
        Unknown
    }


    public interface IViewRegionRegistration
    {
        string RegionName { get; }
    }
}
