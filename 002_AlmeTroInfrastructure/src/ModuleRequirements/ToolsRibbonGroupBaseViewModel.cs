using DmcLib.Events;
using Microsoft.Practices.Prism.Regions;

namespace AlmeTro.Infrastructure.ModuleRequirements
{
    /// <summary>
    /// Base ViewModel used to ensure that tools ribbon group has access to region manager and property events
    /// </summary>
    public abstract class ToolsRibbonGroupBaseViewModel : NotifyPropertyChanged, IViewModel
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

        protected ToolsRibbonGroupBaseViewModel(IRegionManager regionManager)
        {
            RegionManager = regionManager;
        }
    }
}
