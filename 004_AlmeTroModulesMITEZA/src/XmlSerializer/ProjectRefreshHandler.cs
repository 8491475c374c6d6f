/*
 * Declares a callback type that takes no arguments and returns nothing.
 */
namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    public delegate void ProjectRefreshHandler();
}
