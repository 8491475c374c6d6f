/*
 * Holds the connection state and identity readouts of a device reached through a CAN module. It
 * keeps the module's J1939 address and baud rate matched with the project's J1939 settings. The
 * constructor copies the project values to the module, repeats that copy on every ProjectRefreshed
 * event, and copies module changes back into the project through the module's PropertyChanged
 * event. Three log-on methods each enable the module and mark the object online:
 * LogOnFirmwareCheck also needs a good firmware reply and reads the identity strings, while
 * LogOnMonitor raises LoggedOn. LogOff raises LoggedOff, then disables the module and goes
 * offline.
 */
using System;
using System.ComponentModel.Composition;
using DmcLib.Events;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.Firmware;
using AlmeTro.Modules.Ecdr0506a.Resources.Strings;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using DmcLib.Logging;

namespace AlmeTro.Modules.Ecdr0506a.Device
{
    /// <summary>
    /// CAN connected device info
    /// </summary>
    [Export]
    public class Ecdr0506aDeviceInfo : NotifyPropertyChanged
    {
        #region Events
        public delegate void LogOnHandler(object sender, EventArgs e);
        /// <summary>
        /// Initialised with an empty delegate so raising needs no null check. LogOnMonitor and
        /// LogOff raise these with a null sender and null arguments, so handlers cannot rely on
        /// either.
        /// </summary>
        public event LogOnHandler LoggedOn = delegate { };

        public delegate void LogOffHandler(object sender, EventArgs e);
        public event LogOffHandler LoggedOff = delegate { };
        #endregion

        /// <summary>
        /// CAN communication module info
        /// </summary>
        private IModuleCommunicationInfo _ModuleCommunication;
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        /// <summary>
        /// Project data
        /// </summary>
        private Ecdr0506aProject _ProjectData;
        public Ecdr0506aProject ProjectData
        {
            get { return _ProjectData; }
            set { SetProperty(ref _ProjectData, value); }
        }

        /// <summary>
        /// Online status of the datalinks
        /// </summary>
        private bool _Online;
        public bool Online
        {
            get { return _Online; }
            set
            {
                // Offline is computed from _Online, so its change notification is raised by hand
                // whenever Online is set.
                SetProperty(ref _Online, value);
                FirePropertyChanged("Offline");
            }
        }

        /// <summary>
        /// Offline status of the datalinks
        /// </summary>
        public bool Offline { get { return !_Online; } }

        /// <summary>
        /// Copied from the canLogOff argument of a successful log-on and cleared by LogOff.
        /// </summary>
        private bool _CanLogOff = false;
        public bool CanLogOff
        {
            get { return _CanLogOff; }
            set { SetProperty(ref _CanLogOff, value); }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        [ImportingConstructor]
        public Ecdr0506aDeviceInfo(Ecdr0506aProject project, IModuleCommunicationInfo moduleCommunication)
        {
            ProjectData = project;
            ModuleCommunication = moduleCommunication;
            // The project-to-module copy runs only when the module, the project, its J1939Data and
            // J1939Info all exist; otherwise the module keeps its own address and baud rate.
            if (ProjectData != null)
            {
                ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;
                if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null &&
                    ProjectData.J1939Data.J1939Info != null)
                {
                    ModuleCommunication.J1939Address = (byte)ProjectData.J1939Data.J1939Info.SA;
                    ModuleCommunication.BaudRate = ProjectData.J1939Data.J1939Info.Baud;
                }
            }
            if (ModuleCommunication != null)
            {
                // Subscribed after the initial copy, so that copy is not sent back into the
                // project; later changes reported by the module flow back through
                // ModuleCommunicationOnPropertyChanged.
                ModuleCommunication.PropertyChanged += ModuleCommunicationOnPropertyChanged;
            }
        }

        /// <summary>
        /// Reapplies the project's J1939 source address and baud rate to the module after each
        /// project refresh, under the same null checks as the constructor.
        /// </summary>
        private void ProjectDataOnProjectRefresh(object sender, EventArgs e)
        {
            if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null&&
                    ProjectData.J1939Data.J1939Info!=null)
            {
                ModuleCommunication.J1939Address = (byte)ProjectData.J1939Data.J1939Info.SA;
                ModuleCommunication.BaudRate = ProjectData.J1939Data.J1939Info.Baud;
            }
        }

        private void ModuleCommunicationOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {

            IModuleCommunicationInfo info = sender as IModuleCommunicationInfo;
            // Only J1939Address and BaudRate changes are copied, and only while J1939Data exists.
            // A missing J1939Info is created first so the value has somewhere to go.
            if (info != null && ProjectData.J1939Data != null && (e.PropertyName == "J1939Address" || e.PropertyName == "BaudRate"))
            {

                if (ProjectData.J1939Data.J1939Info == null) ProjectData.J1939Data.J1939Info = new J1939Info();

                if (e.PropertyName == "J1939Address")
                {
                    // Values are read from ModuleCommunication rather than from the sender, and
                    // each property name updates only its own project field.
                    ProjectData.J1939Data.J1939Info.SA = ModuleCommunication.J1939Address;
                }
                if (e.PropertyName == "BaudRate")
                {
                    ProjectData.J1939Data.J1939Info.Baud = ModuleCommunication.BaudRate;
                }
            }

        }


        /// <summary>
        /// Firmware version of connected device
        /// </summary>
        private string _FirmwareVersion = "--------";
        /// <summary>
        /// The identity strings show a dashed placeholder until LogOnFirmwareCheck reads them from
        /// the device; LogOff does not reset them.
        /// </summary>
        public string FirmwareVersion
        {
            get { return _FirmwareVersion; }
            set { SetProperty(ref _FirmwareVersion, value); }
        }

        /// <summary>
        /// Bootloader version of connected device
        /// </summary>
        private string _BootloaderVersion = "--------";
        public string BootloaderVersion
        {
            get { return _BootloaderVersion; }
            set { SetProperty(ref _BootloaderVersion, value); }
        }

        /// <summary>
        /// Production ID of connected device
        /// </summary>
        private string _ProductionID = "--------";
        public string ProductionID
        {
            get { return _ProductionID; }
            set { SetProperty(ref _ProductionID, value); }
        }

        /// <summary>
        /// Active Date of connected device
        /// </summary>
        private string _ActiveDate = "--------";
        public string ActiveDate
        {
            get { return _ActiveDate; }
            set { SetProperty(ref _ActiveDate, value); }
        }

        /// <summary>
        /// Starts with the offline text; successful log-ons set the online text and LogOff restores
        /// the offline one.
        /// </summary>
        private string _ConnectionStatus = Ecdr0506aText.ConnectionStatus_Offline;
        public string ConnectionStatus
        {
            get
            {
                return _ConnectionStatus;
            }

            set
            {
                SetProperty(ref _ConnectionStatus, value);
            }
        }

        /// <summary>
        /// Log On to CAN module and communicate with connected device
        /// </summary>
        public bool LogOnFirmwareCheck(bool canLogOff, ref string connectionStatus)
        {
            // The firmware read returns a code: 1 means success, -2 a firmware mismatch, and
            // anything else is treated as no response. The ref string receives a status message on
            // every path, while ConnectionStatus, Online, CanLogOff and the bootloader, production
            // and date strings change only on success.
            string readVersion="";
            Log.Trace("Begin Log On");
            if (ModuleCommunication.Enable())
            {
                int rv = AlmeTro.Modules.Ecdr0506a.Firmware.FirmwareVersion.ReadVersion(ModuleCommunication, ref readVersion);
                // Stored before the result code is checked, so a mismatch or no-response reply
                // still updates FirmwareVersion.
                FirmwareVersion = readVersion;
                // Cleared so the bootloader read starts from an empty string rather than the
                // firmware text.
                readVersion = "";
                if (rv == 1)
                {
                    ConnectionStatus = Ecdr0506aText.ConnectionStatus_Online;
                    Online = true;
                    // Unlike LogOnMonitor, this path does not raise LoggedOn.
                    CanLogOff = canLogOff;

                    connectionStatus = "Logged On.  ";
                    AlmeTro.Modules.Ecdr0506a.Firmware.BootloaderVersion.ReadVersion(ModuleCommunication, ref readVersion);
                    BootloaderVersion = readVersion;
                    ProductionID = AlmeTro.Modules.Ecdr0506a.Firmware.Production_ID.ReadID(ModuleCommunication);
                    ActiveDate = AlmeTro.Modules.Ecdr0506a.Firmware.ActivationDate.ReadDate(ModuleCommunication);

                    return true;
                }
                else if (rv == -2)
                {
                    Log.Error("Firmware does not match");
                    connectionStatus = "Firmware does not match.  ";
                    return false;
                }
                else
                {
                    Log.Error("Unit did not respond");
                    connectionStatus = "Unit did not respond.  ";
                    return false;
                }
            }

            Log.Error("Failed to enable CAN module");
            connectionStatus = "Failed to enable CAN module.  ";
            return false;
        }

        /// <summary>
        /// Log ON for monitoring only
        /// </summary>
        public bool LogOnMonitor(bool canLogOff, ref string connectionStatus)
        {
            Log.Trace("Begin Log On");

            // On success the caller's status string is left untouched; only the failure path
            // writes a message into it.
            if (ModuleCommunication.Enable())
            {

                ConnectionStatus = Ecdr0506aText.ConnectionStatus_Online;

                // LoggedOn fires before Online and CanLogOff are set, so handlers still see the
                // previous values.
                LoggedOn(null, null);

                Online = true;
                CanLogOff = canLogOff;
                return true;
            }

            Log.Error("Failed to enable CAN module.");
            connectionStatus = "Failed to enable CAN module.  ";
            return false;
        }

        /// <summary>
        /// Log ON to CAN module
        /// </summary>
        public bool LogOn(bool canLogOff, ref string connectionStatus)
        {
            Log.Trace("Begin Log On");

            // Same as LogOnMonitor except that no LoggedOn event is raised.
            if (ModuleCommunication.Enable())
            {

                ConnectionStatus = Ecdr0506aText.ConnectionStatus_Online;

                Online = true;
                CanLogOff = canLogOff;
                return true;
            }

            Log.Error("Failed to enable CAN module.");
            connectionStatus = "Failed to enable CAN module.  ";
            return false;
        }

        /// <summary>
        /// Log Off CAN module from communicating with connected device
        /// </summary>
        public void LogOff()
        {
            Log.Trace("Begin Log Off");
            // LoggedOff is raised before Disable is called and before Online turns false, so
            // handlers run while the object still reports online.
            LoggedOff(null, null);

            ConnectionStatus = Ecdr0506aText.ConnectionStatus_Offline;
            ModuleCommunication.Disable();

            Online = false;
            CanLogOff = false;
        }
    }
}
