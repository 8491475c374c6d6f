/*
 * Base class for this module's workspace view models. MEF injects the project and the device info,
 * project refreshes become a change notification for every property, and the device's log-on and
 * log-off events are routed to virtual hooks that derived screens override.
 */
using System.ComponentModel.Composition;

using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using AlmeTro.Modules.MITEZA.Device;

namespace AlmeTro.Modules.MITEZA.Screens.Workspace
{
	public abstract class MITEZAWorkspaceBaseViewModel : WorkspaceBaseViewModel
	{
		private MITEZAProject _ProjectData;
		[Import]
		public MITEZAProject ProjectData
		{
			get { return _ProjectData; }
			set
			{
				// The old project's handler is removed before the swap, so only the current
				// project's refreshes reach this view model.
				if (_ProjectData != null)
					_ProjectData.ProjectRefreshed -= ProjectDataOnProjectRefresh;
				SetProperty(ref _ProjectData, value, () => this.ProjectData);
				_ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;

			}
		}

		private MITEZADeviceInfo _DeviceInfo;
		[Import]
		public MITEZADeviceInfo DeviceInfo
		{
			get { return _DeviceInfo; }
			set 
			{
				if (value != null)
				{
					// These handlers bind to the virtual methods, so the derived overrides run,
					// e.g. CommunicationViewModel starting and stopping logging.
					value.LoggedOn += LoggedOn;
					value.LoggedOff += LoggedOff;
				}
				SetProperty(ref _DeviceInfo, value, () => this.DeviceInfo); 
			}
		}

		protected virtual void ProjectDataOnProjectRefresh()
		{
			// An empty property name tells WPF bindings that every property changed.
			FirePropertyChanged(string.Empty);
		}

		/// <summary>
		/// Bounds are inclusive: with 0 and 10, the value 10 passes and 10.5 throws
		/// ArgumentException.
		/// </summary>
		protected void CheckLimits(decimal value, decimal low, decimal high)
		{
			if (value < low || value > high) throw new System.ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
		}

		public virtual void LoggedOn() { }
		public virtual void LoggedOff() { }
	}
}
