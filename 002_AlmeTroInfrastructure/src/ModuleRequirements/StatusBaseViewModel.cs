using DmcLib.Events;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    /// <summary>
    /// Base ViewModel used to ensure that each status view has appropriate property events
    /// </summary>
    public abstract class StatusBaseViewModel : NotifyPropertyChanged, IViewModel
    {
        private IRegionManager _RegionManager;

        public IRegionManager RegionManager
        {
            get
            {
                return _RegionManager;
            }
            private set
            {
                SetProperty(ref _RegionManager, value);
            }
        }

        protected StatusBaseViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;
        }
    }
}
