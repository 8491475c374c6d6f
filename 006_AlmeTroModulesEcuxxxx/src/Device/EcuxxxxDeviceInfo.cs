/*
 * Keeps the CAN settings of a project and of a communication object in step, and tracks the online
 * state of the device. The constructor and the project's refresh event copy the J1939 source
 * address and the first CANopen entry's baud rate, node id and id into the communication object.
 * The communication object's PropertyChanged handler copies them back into the project. The log-on
 * methods call Enable on the communication object and set Online and ConnectionStatus on success.
 * LogOff calls Disable and clears these flags.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using DmcLib.Events;
using DmcLib.Logging;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

namespace AlmeTro.Modules.Ecuxxxx.Device
{
	[Export]
	public class EcuxxxxDeviceInfo : NotifyPropertyChanged
	{
		#region Events and Delegates

		/// <summary>
		/// Both events start with an empty delegate, so they can be raised without a null check
		/// even when nothing subscribes.
		/// </summary>
		public event LogOnHandler LoggedOn = delegate { };
		public event LogOffHandler LoggedOff = delegate { };

		public delegate void LogOnHandler(object sender, EventArgs e);

		public delegate void LogOffHandler(object sender, EventArgs e);

		#endregion
		#region Fields

		private String _FirmwareVersion = "--------";

		private IModuleCommunicationInfo _ModuleCommunication;
		private Project _ProjectData;

		private bool _Online;
		private bool _CanLogOff;

		#endregion

		#region Properties

		public IModuleCommunicationInfo ModuleCommunication
		{
			get { return _ModuleCommunication; }
			set { SetProperty(ref _ModuleCommunication, value, "ModuleCommunication"); }
		}

		public Project ProjectData
		{
			get { return _ProjectData; }
			set { SetProperty(ref _ProjectData, value, "ProjectData"); }
		}

		/// <summary>
		/// Setting Online also raises a change for Offline, because Offline is computed from the
		/// same field and has no setter of its own.
		/// </summary>
		public Boolean Online
		{
			get { return _Online; }
			set
			{
				SetProperty(ref _Online, value, "Online");
				FirePropertyChanged("Offline");
			}
		}

		public Boolean Offline
		{
			get { return !_Online; }
		}

		public Boolean CanLogOff
		{
			get { return _CanLogOff; }
			set { SetProperty(ref _CanLogOff, value, "CanLogOff"); }
		}

		#endregion

		#region Constructor

		[ImportingConstructor]
		public EcuxxxxDeviceInfo(Project project, IModuleCommunicationInfo moduleCommunication)
		{
			ProjectData = project;
			ModuleCommunication = moduleCommunication;

			// The project is copied into the communication object before the communication
			// object's PropertyChanged is subscribed, so this first copy does not run the
			// write-back handler.
			if (ProjectData != null)
			{
				ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;

				if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null &&
				    ProjectData.J1939Data.J1939Info != null)
				{
					// The byte cast keeps only the low 8 bits, so an SA of 300 becomes 44.
					ModuleCommunication.J1939Address = (byte) ProjectData.J1939Data.J1939Info.SA;
				}

				// Only the first CANopen entry is used. The indexer on CANOpenData is read without
				// checking its length.
				if (ModuleCommunication != null && ProjectData != null && ProjectData.CANOpenData != null &&
				    ProjectData.CANOpenData[0] != null)
				{
					ModuleCommunication.BaudRate = ProjectData.CANOpenData[0].Baud;
					ModuleCommunication.CanNodeId = (byte) ProjectData.CANOpenData[0].NodeId;
					ModuleCommunication.CoDeSysId = (byte) ProjectData.CANOpenData[0].id;
				}
			}

			if (ModuleCommunication != null) ModuleCommunication.PropertyChanged += ModuleCommunicationOnPropertyChanged;
		}

		/// <summary>
		/// Pushes the project's values into the communication object again after the project is
		/// refreshed. The checks are the same as in the constructor.
		/// </summary>
		private void ProjectDataOnProjectRefresh(object sender, EventArgs e)
		{
			if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null &&
			    ProjectData.J1939Data.J1939Info != null)
			{
				ModuleCommunication.J1939Address = (byte) ProjectData.J1939Data.J1939Info.SA;
			}

			if (ModuleCommunication != null && ProjectData != null && ProjectData.CANOpenData != null &&
			    ProjectData.CANOpenData[0] != null)
			{
				ModuleCommunication.CanNodeId = (byte) ProjectData.CANOpenData[0].NodeId;
				ModuleCommunication.CoDeSysId = (byte) ProjectData.CANOpenData[0].id;
				ModuleCommunication.BaudRate = ProjectData.CANOpenData[0].Baud;
			}
		}

		/// <summary>
		/// Copies one changed setting back into the project, chosen by the property name. A missing
		/// J1939Info or first CANopen entry is created first. Nothing is copied when J1939Data or
		/// CANOpenData itself is null.
		/// </summary>
		private void ModuleCommunicationOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (sender is IModuleCommunicationInfo && ProjectData != null && ProjectData.J1939Data != null &&
			    ProjectData.CANOpenData != null)
			{
				if (ProjectData.J1939Data.J1939Info == null) ProjectData.J1939Data.J1939Info = new J1939Info();
				if (ProjectData.CANOpenData[0] == null) ProjectData.CANOpenData[0] = new CANopen();
				if (e.PropertyName == "J1939Address") ProjectData.J1939Data.J1939Info.SA = ModuleCommunication.J1939Address;
				if (e.PropertyName == "BaudRate") ProjectData.CANOpenData[0].Baud = ModuleCommunication.BaudRate;
				if (e.PropertyName == "CanNodeId") ProjectData.CANOpenData[0].NodeId = ModuleCommunication.CanNodeId;
				if (e.PropertyName == "CoDeSysId") ProjectData.CANOpenData[0].id = ModuleCommunication.CoDeSysId;
			}
		}

		#endregion

		#region FirmwareVersion

		public String FirmwareVersion
		{
			get { return _FirmwareVersion; }
			set { SetProperty(ref _FirmwareVersion, value, "FirmwareVersion"); }
		}

		#endregion

		#region BaudRate

		/// <summary>
		/// Read-only, taken straight from the project's first CANopen entry; it returns 0 when that
		/// entry or the project is missing.
		/// </summary>
		public int BaudRate
		{
			get
			{
				if (ProjectData != null && ProjectData.CANOpenData != null && ProjectData.CANOpenData[0] != null)
				{
					return ProjectData.CANOpenData[0].Baud;
				}
				return 0;
			}
		}

		#endregion

		#region ConnectionStatus

		private string _ConnectionStatus = EcuxxxxText.ConnectionStatus_Offline;

		public string ConnectionStatus
		{
			get { return _ConnectionStatus; }
			set { SetProperty(ref _ConnectionStatus, value, "ConnectionStatus"); }
		}

		#endregion

		#region Log On

		/// <summary>
		/// ModuleCommunication must be non-null. On success this sets ConnectionStatus and returns
		/// true, and the ref argument is left untouched. On failure only the ref argument gets the
		/// error text and it returns false.
		/// </summary>
		public bool LogOnMonitor(bool canLogOff, ref string connectionStatus)
		{
			Log.Trace("Begin Log On");

			if (ModuleCommunication.Enable())
			{
				ConnectionStatus = EcuxxxxText.ConnectionStatus_Online;
				// LoggedOn is raised before Online becomes true, so subscribers still see the
				// offline state. Of the two log-on methods, only this one raises the event.
				LoggedOn(this, null);
				Online = true;
				CanLogOff = canLogOff;
				return true;
			}

			Log.Error("Failed to enable CAN module.");
			connectionStatus = "Failed to enable CAN module.  ";
			return false;
		}

		/// <summary>
		/// Same as LogOnMonitor except that no LoggedOn event is raised.
		/// </summary>
		public bool LogOn(bool canLogOff, ref string connectionStatus)
		{
			Log.Trace("Begin Log On");

			if (ModuleCommunication.Enable())
			{
				ConnectionStatus = EcuxxxxText.ConnectionStatus_Online;
				Online = true;
				CanLogOff = canLogOff;
				return true;
			}

			Log.Error("Failed to enable CAN module.");
			connectionStatus = "Failed to enable CAN module.  ";
			return false;
		}

		#endregion

		#region Log Off

		/// <summary>
		/// LoggedOff is raised before Disable and before Online is cleared, so subscribers run
		/// while the device still reports online.
		/// </summary>
		public void LogOff()
		{
			Log.Trace("Begin Log Off");

			LoggedOff(this, null);
			ConnectionStatus = EcuxxxxText.ConnectionStatus_Offline;
			ModuleCommunication.Disable();
			Online = false;
			CanLogOff = false;
		}

		#endregion
	}
}
