using DmcLib.Events;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    /// <summary>
    /// Base ViewModel used to ensure that each ribbontab view has appropriate property events
    /// </summary>
    public abstract class RibbonTabBaseViewModel : NotifyPropertyChanged, IViewModel
    {
    }
}
