// Stands in for Telerik UI for WPF's LocalizationManager: the texts its controls show, which an application can override.
namespace Telerik.Windows.Controls
{
    public class LocalizationManager
    {
        public static LocalizationManager Manager { get; set; } = new LocalizationManager();

        public virtual string GetStringOverride(string key)
        {
            return null;
        }
    }
}
