/*
 * View model for the status bar that exposes the device info MEF passes to the importing
 * constructor; setting it raises a change notification for bindings.
 */
using Microsoft.Practices.Prism.Regions;

using System.ComponentModel.Composition;

using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.MITEZA.Device;

namespace AlmeTro.Modules.MITEZA.Screens
{
	[Export]
	public class StatusBarViewModel : StatusBaseViewModel
	{
		private MITEZADeviceInfo _DeviceInfo;
		public MITEZADeviceInfo DeviceInfo
		{
			get { return _DeviceInfo; }
			set { SetProperty(ref _DeviceInfo, value, () => this.DeviceInfo); }
		}

		[ImportingConstructor]
		public StatusBarViewModel(IRegionManager regionManager, MITEZADeviceInfo deviceInfo)
			: base (regionManager)
		{
			DeviceInfo = deviceInfo;
		}

		/// <summary>
		/// Gives an instance with no region manager and no device info.
		/// </summary>
		public StatusBarViewModel() : base(null) { }
	}
}
