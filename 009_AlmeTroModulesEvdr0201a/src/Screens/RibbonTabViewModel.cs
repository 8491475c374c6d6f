/*
 * Drives the device ribbon's four commands, each wired in the constructor to a RelayCommand over a
 * private handler. Reading and writing both need a loaded project. They log on through the
 * firmware check, confirm the connection and read the production ID. They then walk the project's
 * Control parameters one at a time with J1939 transport-layer requests, stopping at the first
 * failure. Once an attempt gets past the project check (and, for writes, the confirmation),
 * DeviceInfo.LogOff runs whatever the outcome, and a message prefixed with the log-on text is
 * shown. LogOn and LogOff only open and close a monitoring session on the imported device object.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.Enums;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Modules.Evdr0201a.Device;
using AlmeTro.Modules.Evdr0201a.Firmware;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;

namespace AlmeTro.Modules.Evdr0201a.Screens
{
	/// <summary>
	///  VM to hold state information for the device's ribbon controls
	/// </summary>
	[Export]
	public class RibbonTabViewModel : RibbonTabBaseViewModel
	{
		/// <summary>
		/// The MEF import lands on the private field directly, so the SetProperty change
		/// notification does not fire for the injected value.
		/// </summary>
		[Import]
		private IModuleCommunicationInfo _ModuleCommunication;
		/// <summary>
		/// container object for i/o and module communication code
		/// </summary>
		public IModuleCommunicationInfo ModuleCommunication
		{
			get { return _ModuleCommunication; }
			set { SetProperty(ref _ModuleCommunication, value); }
		}

		private Evdr0201aDeviceInfo _DeviceInfo;
		/// <summary>
		/// container object for core device level data
		/// </summary>
		[Import]
		public Evdr0201aDeviceInfo DeviceInfo
		{
			get { return _DeviceInfo; }
			set { SetProperty(ref _DeviceInfo, value); }
		}

		private Evdr0201aProject _ProjectData;
		/// <summary>
		/// current logged on project
		/// </summary>
		[Import]
		public Evdr0201aProject ProjectData
		{
			get { return _ProjectData; }
			set { SetProperty(ref _ProjectData, value); }
		}

		#region Commands

		public ICommand ReadFromDeviceCommand { get; private set; }
		public ICommand WriteToDeviceCommand { get; private set; }
		public ICommand LogOnCommand { get; private set; }
		public ICommand LogOffCommand { get; private set; }

		#endregion

		/// <summary>
		/// Wire-up Commands
		/// </summary>
		public RibbonTabViewModel()
		{
			//ViewModel Commands
			ReadFromDeviceCommand = new RelayCommand(ReadFromDevice);
			WriteToDeviceCommand = new RelayCommand(WriteToDevice);
			LogOnCommand = new RelayCommand(LogOn);
			LogOffCommand = new RelayCommand(LogOff);
		}

		/// <summary>
		/// Read information from Device and refresh display
		/// </summary>
		private void ReadFromDevice(object o)
		{
			string szLog = "";
			if (ProjectData != null)
			{
				DmcObject.Log.Trace("Read From Device");
				bool transferSuccess = false;
				// Whatever text the firmware check puts into szLog becomes the prefix of the final
				// message box, on success and failure alike.
				if (DeviceInfo.LogOnFirmwareCheck(false, ref szLog))
				{
					if (ModuleCommunication.IsConnected())
					{
						// Success starts true once connected and is cleared only by a failed
						// parameter read, so an empty Control list still reports a successful
						// upload.
						transferSuccess = true;
                        byte[] data = new byte[255];
						DeviceInfo.ProductionID = AlmeTro.Modules.Evdr0201a.Firmware.Production_ID.ReadID(ModuleCommunication);
						foreach (Parm parm in ProjectData.Control)
						{
							// The one buffer is reused for every parameter, so it is zeroed first
							// to keep bytes from the previous reply out of a shorter one.
							Array.Clear(data, 0, 255);
							int iResult = ModuleCommunication.J1939ProprietaryRead(parm.Spn, ref data, 200, TaskType.TRANSPORT_LAYER);
							// Only a positive result counts as a read; on zero or less the loop
							// stops, leaving earlier parameters updated and later ones untouched.
							if (iResult > 0)
							{
								parm.DefaultValue = DataConverter.ConvertFromNetworkData((DataType) parm.DataType, data);
							}
							else
							{
								transferSuccess = false;
								DmcObject.Log.Error("Failed to read configuration from device.");
								break;
							}
						}
					}
				}
				// Log-off runs on every path, including a failed firmware check or no connection,
				// where transferSuccess is still false and "Upload failed" is shown.
				DeviceInfo.LogOff();
				if (transferSuccess)
				{
					// The project display is refreshed only after every parameter was read, so
					// partial reads are never pushed to the view.
					ProjectData.ProjectRefresh();
					MessageBox.Show(szLog + " Upload succeeded.", "", MessageBoxButton.OK);
				}
				else
				{
					MessageBox.Show(szLog + " Upload failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Write information from Project to the Device
		/// </summary>
		private void WriteToDevice(object o)
		{
			string szLog = "";
			if (ProjectData != null)
			{
				DmcObject.Log.Trace("Write to device");
				// Any answer other than Yes returns before log-on, so a cancelled write neither
				// opens nor closes a session.
				if (MessageBox.Show("Download configuration?", "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
				{
					DmcObject.Log.Trace("Write cancelled by user");
					return;
				}
				bool transferSuccess = false;
				if (DeviceInfo.LogOnFirmwareCheck(false, ref szLog))
				{
					if (ModuleCommunication.IsConnected())
					{
						transferSuccess = true;
						DeviceInfo.ProductionID = AlmeTro.Modules.Evdr0201a.Firmware.Production_ID.ReadID(ModuleCommunication);
						foreach (Parm parm in ProjectData.Control)
						{
							//do not write checksum, project fault flag
							if (parm.Spn >= 520202 && parm.Spn <= 520210) continue;
							byte[] _data = DataConverter.ConvertToNetworkData((DataType) parm.DataType,
                                parm.DefaultValue);
							// Each value goes to device RAM; a result of zero or less stops the
							// loop, and parameters written before it stay written.
							if (ModuleCommunication.J1939ProprietaryWriteRam(parm.Spn, _data, 200, AlmeTro.Infrastructure.Enums.TaskType.TRANSPORT_LAYER) <= 0)
							{
								transferSuccess = false;
								break;
							}
						}
						//set fault status to 1 for reconfig
						byte[] data = new byte[4];
						data[0] = 1;
						if (transferSuccess)
							transferSuccess = ModuleCommunication.J1939ProprietaryWriteRam(520332, data, 200, TaskType.TRANSPORT_LAYER) > 0;
					}
				}
				DeviceInfo.LogOff();
				if (transferSuccess)
				{
					MessageBox.Show(szLog + " Download succeeded.", "", MessageBoxButton.OK);
				}
				else
				{
					MessageBox.Show(szLog + " Download failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
				}
			}
		}

		/// <summary>
		/// Turn on comms, read version info from device
		/// </summary>
		private void LogOn(object o)
		{
			string szLog = "";
			// Unlike read and write, this passes true. A failure is reported with the log text,
			// while success shows nothing.
			if (!DeviceInfo.LogOnMonitor(true, ref szLog))
			{
				MessageBox.Show(szLog + " Connection failed.", "", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Turn off comms
		/// </summary>
		private void LogOff(object o)
		{
			DeviceInfo.LogOff();
		}
	}
}
