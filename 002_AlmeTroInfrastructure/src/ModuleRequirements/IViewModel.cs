/*
 * Marker for view models, adding nothing to property change notification.
 */
using System.ComponentModel;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    public interface IViewModel : INotifyPropertyChanged
    {

    }
}
