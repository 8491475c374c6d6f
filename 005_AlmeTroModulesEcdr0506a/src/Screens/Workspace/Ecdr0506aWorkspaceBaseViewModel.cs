using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using AlmeTro.Modules.Ecdr0506a.Device;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
	/// <summary>
	/// The ECDR0506A workspace base view model.
	/// </summary>
	public abstract class Ecdr0506aWorkspaceBaseViewModel : Infrastructure.ModuleRequirements.WorkspaceBaseViewModel
	{
		/// <summary>
		/// The monitore SPNS.
		/// </summary>
		private List<KeyValuePair<SPN, string>> _MonitoredSpns = new List<KeyValuePair<SPN, string>>();
		/// <summary>
		/// The monitored text.
		/// </summary>
		private List<KeyValuePair<InputBlockSelect, string>> _MonitoredText = new List<KeyValuePair<InputBlockSelect, string>>();
		/// <summary>
		/// The _ monitored pin text.
		/// </summary>
		private List<KeyValuePair<InputBlockSelect, string>> _MonitoredPinText = new List<KeyValuePair<InputBlockSelect, string>>();

		/// <summary>
		/// The _project data.
		/// </summary>
		private Ecdr0506aProject _ProjectData;
		/// <summary>
		/// The _service tool data.
		/// </summary>
		private Ecdr0506aServiceTool _ServiceToolData;
		/// <summary>
		/// The _device info.
		/// </summary>
		private Ecdr0506aDeviceInfo _DeviceInfo;

		/// <summary>
		/// Gets or sets the project data.
		/// </summary>
		/// <value>The project data.</value>
		[Import]
		public Ecdr0506aProject ProjectData
		{
			get
			{
				return _ProjectData;
			}
			set
			{
				if (_ProjectData != null)
					_ProjectData.ProjectRefreshed -= ProjectDataOnProjectRefresh;

				SetProperty(ref _ProjectData, value);

				if (_ProjectData != null)
					_ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;				
			}
		}

		/// <summary>
		/// Gets or sets the service tool data.
		/// </summary>
		/// <value>The service tool data.</value>
		[Import]
		public Ecdr0506aServiceTool ServiceToolData
		{
			get
			{
				return _ServiceToolData;
			}
			set
			{
				SetProperty(ref _ServiceToolData, value);
			}
		}

		/// <summary>
		/// Gets or sets the information regarding the device.
		/// </summary>
		/// <value>Information describing the device.</value>
		[Import]
		public Ecdr0506aDeviceInfo DeviceInfo
		{
			get
			{
				return _DeviceInfo;
			}
			set
			{
				if (value != null)
				{
					value.LoggedOn += LoggedOn;
					value.LoggedOff += LoggedOff;
				}
				SetProperty(ref _DeviceInfo, value);
			}
		}


		/// <summary>
		/// Project data on project refresh.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected virtual void ProjectDataOnProjectRefresh(object sender, EventArgs eventArgs)
		{
			FirePropertyChanged(string.Empty);
		}


		/// <summary>
		/// Gets the and monitor parameter.
		/// </summary>
		/// <param name="spn">The spn.</param>
		/// <param name="property">The property.</param>
		/// <returns>Parm.</returns>
		protected Parm GetAndMonitorParameter(SPN spn, [CallerMemberName] string property = null)
		{
			Parm parm = null;
			if (ProjectData != null)
			{
				if (ProjectData.Control != null)
				{
					parm = ProjectData.Control.FirstOrDefault(p => p.Spn == (uint)spn);
					if (property != null && parm != null)
					{
						var prop = _MonitoredSpns.FirstOrDefault(p => p.Key == spn && p.Value == property);
						if (prop.Equals(new KeyValuePair<SPN, string>()))
							_MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));

						parm.PropertyChanged -= MonitoredParmChanged;
						parm.PropertyChanged += MonitoredParmChanged;
					}
				}
			}
			return parm;
		}

		/// <summary>
		/// Monitoreds the parameter changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void MonitoredParmChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			Parm parm = sender as Parm;
			if (parm != null)
			{
				foreach (var prop in _MonitoredSpns.Where(prop => (uint)prop.Key == parm.Spn))
				{
					FirePropertyChanged(prop.Value);
				}
			}
		}


		/// <summary>
		/// Gets the and monitor custom text.
		/// </summary>
		/// <param name="ibs">The ibs.</param>
		/// <param name="property">The property.</param>
		/// <returns>CusTxt.</returns>
		protected CusTxt GetAndMonitorCustomText(InputBlockSelect ibs, [CallerMemberName] string property = null)
		{
			CusTxt ct = null;
			if (ProjectData != null)
			{
				if (ProjectData.CustomTxt != null)
				{
					ct = ProjectData.CustomTxt.FirstOrDefault(t => t.BlockID == (uint)ibs);
					if (property != null && ct != null)
					{
						var prop = _MonitoredText.FirstOrDefault(p => p.Key == ibs && p.Value == property);
						if (prop.Equals(new KeyValuePair<InputBlockSelect, string>()))
							_MonitoredText.Add(new KeyValuePair<InputBlockSelect, string>(ibs, property));

						ct.PropertyChanged -= MonitoredTextChanged;
						ct.PropertyChanged += MonitoredTextChanged;
					}
				}
			}
			return ct;
		}

		/// <summary>
		/// Monitoreds the text changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void MonitoredTextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			CusTxt custxt = sender as CusTxt;
			if (custxt != null)
			{
				foreach (var prop in _MonitoredText.Where(prop => (uint) prop.Key == custxt.BlockID))
				{
					FirePropertyChanged(prop.Value);
				}
			}
		}

		/// <summary>
		/// Gets the and monitor pin text.
		/// </summary>
		/// <param name="ibs">The ibs.</param>
		/// <param name="property">The property.</param>
		/// <returns>PinText.</returns>
		protected PinText GetAndMonitorPinText(InputBlockSelect ibs, [CallerMemberName] string property = null)
		{
			PinText ct = null;
			if (ProjectData != null)
			{
				if (ProjectData.MacroPinTxt != null)
				{
					ct = ProjectData.MacroPinTxt.FirstOrDefault(t => t.BlockID == (uint)ibs);
					if (property != null && ct != null)
					{
						var prop = _MonitoredPinText.FirstOrDefault(p => p.Key == ibs && p.Value == property);
						if (prop.Equals(new KeyValuePair<InputBlockSelect, string>()))
							_MonitoredPinText.Add(new KeyValuePair<InputBlockSelect, string>(ibs, property));

						ct.PropertyChanged -= MonitoredPinTextChanged;
						ct.PropertyChanged += MonitoredPinTextChanged;
					}
				}
			}
			return ct;
		}

		/// <summary>
		/// Monitoreds the pin text changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
		private void MonitoredPinTextChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			PinText pintxt  = sender as PinText;
			if (pintxt != null)
			{
				foreach (var prop in _MonitoredPinText.Where(prop => (uint)prop.Key == pintxt.BlockID))
				{
					FirePropertyChanged(prop.Value);
				}
			}
		}


		/// <summary>
		/// Checks the limits.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="low">The low.</param>
		/// <param name="high">The high.</param>
		/// <exception cref="System.ArgumentException">value - Value must be between {0:#,###,###,###,##0} and {1:#,###,###,###,##0}</exception>
		protected void CheckLimits(decimal value, decimal low, decimal high)
		{
			if (value < low || value > high)
				throw new ArgumentException(string.Format("Value must be\nbetween \n{0:#,###,###,###,##0} and {1:#,###,###,###,##0}", low, high));
		}

		/// <summary>
		/// Check the PGN value to see if it is PDU1.
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="J1939Address">This device J1939 address</param>
		/// <exception cref="System.ArgumentException">PGN must be at most 65535, and PGNs less than 61440 must be of PDU1 format</exception>
		protected void CheckPGNLimits(decimal value, decimal J1939Address)
		{
			uint value8bit = (uint) value & 0x000000FF;
			if (value > 0x0000FFFF)
			{
				throw new ArgumentException(string.Format("Value must be less than 65535.", new object[0]));
			}
			if (value < 61440)
			{
				if (value8bit != J1939Address)
				{
					throw new ArgumentException(string.Format("PGN's less than 61440 must be of PDU1 format", new object[0]));
				}
			}

		}

		/// <summary>
		/// Gets and monitor input1 configuration mode.
		/// </summary>
		/// <param name="property">The property to be monitored, should never be used in the parameter list.</param>
		/// <returns>InputConfigurationMode.</returns>
		protected InputConfigurationMode GetAndMonitorInput1ConfigurationMode([CallerMemberName] string property = null)
		{
			Parm parm = GetAndMonitorParameter(SPN.Input1ConfigurationMode, property);
			if (parm != null)
				return (InputConfigurationMode)(int)parm.DefaultValue;
			return InputConfigurationMode.ZeroToFiveVolts;
		}

		/// <summary>
		/// Gets and monitor input2 configuration mode.
		/// </summary>
		/// <param name="property">The property to be monitored, should never be used in the parameter list.</param>
		/// <returns>InputConfigurationMode.</returns>
		protected InputConfigurationMode GetAndMonitorInput2ConfigurationMode([CallerMemberName] string property = null)
		{
			Parm parm = GetAndMonitorParameter(SPN.Input2ConfigurationMode, property);
			if (parm != null)
				return (InputConfigurationMode)(int)parm.DefaultValue;
			return InputConfigurationMode.ZeroToFiveVolts;
		}

		/// <summary>
		/// Gets and monitor input3 configuration mode.
		/// </summary>
		/// <param name="property">The property to be monitored, should never be used in the parameter list.</param>
		/// <returns>InputConfigurationMode.</returns>
		protected InputConfigurationMode GetAndMonitorInput3ConfigurationMode([CallerMemberName] string property = null)
		{
			Parm parm = GetAndMonitorParameter(SPN.Input3ConfigurationMode, property);
			if (parm != null)
				return (InputConfigurationMode)(int)parm.DefaultValue;
			return InputConfigurationMode.ZeroToFiveVolts;
		}

		/// <summary>
		/// Gets and monitor input4 configuration mode.
		/// </summary>
		/// <param name="property">The property to be monitored, should never be used in the parameter list.</param>
		/// <returns>InputConfigurationMode.</returns>
		protected InputConfigurationMode GetAndMonitorInput4ConfigurationMode([CallerMemberName] string property = null)
		{
			Parm parm = GetAndMonitorParameter(SPN.Input4ConfigurationMode, property);
			if (parm != null)
				return (InputConfigurationMode)(int)parm.DefaultValue;
			return InputConfigurationMode.ZeroToFiveVolts;
		}

		/// <summary>
		/// Gets and monitor input5 configuration mode.
		/// </summary>
		/// <param name="property">The property to be monitored, should never be used in the parameter list.</param>
		/// <returns>InputConfigurationMode.</returns>
		protected InputConfigurationMode GetAndMonitorInput5ConfigurationMode([CallerMemberName] string property = null)
		{
			Parm parm = GetAndMonitorParameter(SPN.Input5ConfigurationMode, property);
			if (parm != null)
				return (InputConfigurationMode)(int)parm.DefaultValue;
			return InputConfigurationMode.DigitalInputPullCenter;
		}

		/// <summary>
		/// Gets and monitor input6 configuration mode.
		/// </summary>
		/// <param name="property">The property to be monitored, should never be used in the parameter list.</param>
		/// <returns>InputConfigurationMode.</returns>
		protected InputConfigurationMode GetAndMonitorInput6ConfigurationMode([CallerMemberName] string property = null)
		{
			Parm parm = GetAndMonitorParameter(SPN.Input6ConfigurationMode, property);
			if (parm != null)
				return (InputConfigurationMode)(int)parm.DefaultValue;
			return InputConfigurationMode.DigitalInputPullCenter;
		}
		/// <summary>
		/// Called when [logged on].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		public virtual void LoggedOn(object sender, EventArgs e)
		{
		}
		/// <summary>
		/// Called when [logged off].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		public virtual void LoggedOff(object sender, EventArgs e)
		{
		}
	}
}
