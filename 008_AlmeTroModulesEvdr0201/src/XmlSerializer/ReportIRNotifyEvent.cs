/*
 * A callback type that takes no arguments and returns nothing.
 */
namespace AlmeTro.Modules.Evdr0201.XmlSerializer
{
    public delegate void ProjectRefreshHandler();
}
