using System.ComponentModel.Composition;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Efdr0201a.Device;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    [Export]
    public class InformationViewModel : Efdr0201aWorkspaceBaseViewModel
    {
        public InformationViewModel() 
        {
        }

        private IModuleCommunicationInfo _ModuleCommunication;
        private Efdr0201aDeviceInfo _DeviceInfo;

        /// <summary>
        /// Gets or sets the module communication.
        /// </summary>
        /// <value>
        /// The module communication.
        /// </value>
        [Import]
        public IModuleCommunicationInfo ModuleCommunication {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        /// <summary>
        /// Gets or sets the device info.
        /// </summary>
        /// <value>
        /// The device info.
        /// </value>
        [Import]
        public Efdr0201aDeviceInfo DeviceInfo {
            get { return _DeviceInfo; }
            set { SetProperty(ref _DeviceInfo, value); }
        }
    }
}
