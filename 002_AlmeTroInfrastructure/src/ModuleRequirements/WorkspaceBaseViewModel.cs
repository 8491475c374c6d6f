using DmcLib.Events;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    /// <summary>
    /// Base ViewModel used to ensure that each workspace view has appropriate property events
    /// </summary>
    public abstract class WorkspaceBaseViewModel : NotifyPropertyChanged, IViewModel
    {
    }
}
