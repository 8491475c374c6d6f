/*
 * Declares a delegate type that takes no arguments and returns nothing.
 */
namespace AlmeTro.Modules.Evdr0201a.XmlSerializer
{
    public delegate void ProjectRefreshHandler();
}
