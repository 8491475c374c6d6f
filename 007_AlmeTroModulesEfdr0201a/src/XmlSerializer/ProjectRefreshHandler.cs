/*
 * A delegate type with no parameters and no return value, so subscribers get no data.
 */
namespace AlmeTro.Modules.Efdr0201a.XmlSerializer
{
    public delegate void ProjectRefreshHandler();
}
