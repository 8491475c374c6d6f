/*
 * Keeps a device's J1939 source address and baud rate in step between the project data and the CAN
 * communication object, and tracks the online state shown to the UI. The constructor copies the
 * project values to the communication object and subscribes to project refreshes, which repeat
 * that copy. Changes raised by the communication object flow back into the project. The LogOn
 * variants enable the CAN module and set status, Online and CanLogOff, and LogOff reverses them
 * after raising LoggedOff.
 */
using System.ComponentModel.Composition;
using DmcLib.Events;
using DmcLib.Logging;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201.Resources.Strings;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using AlmeTro.Modules.Evdr0201.Firmware;

namespace AlmeTro.Modules.Evdr0201.Device
{
    [Export]
    public class Evdr0201DeviceInfo : NotifyPropertyChanged
    {
        public delegate void LogOnHandler();
        public delegate void LogOffHandler();

        /// <summary>
        /// Both events start with an empty handler, so LoggedOn() and LoggedOff() can be invoked
        /// without a null check even when nobody has subscribed.
        /// </summary>
        public event LogOnHandler LoggedOn = new LogOnHandler(() => { });
        public event LogOffHandler LoggedOff = new LogOffHandler(() => { });

        private IModuleCommunicationInfo _ModuleCommunication;
        private Evdr0201Project _ProjectData;
        
        private bool _Online;
        private bool _CanLogOff;

        [ImportingConstructor]
        public Evdr0201DeviceInfo([Import]Evdr0201Project project
                                  , [Import] IModuleCommunicationInfo moduleCommunication)
        {
            ProjectData = project;
            ModuleCommunication = moduleCommunication;
            if (ProjectData != null)
            {
                ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;

                // The copy runs only when the communication object and the whole chain of project,
                // J1939Data and J1939Info exist; otherwise the communication object keeps its own
                // address and baud rate.
                if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null && ProjectData.J1939Data.J1939Info != null)
                {
                    ModuleCommunication.J1939Address = (byte)ProjectData.J1939Data.J1939Info.SA;
                    ModuleCommunication.BaudRate = ProjectData.J1939Data.J1939Info.Baud;
                }

            }

            if (ModuleCommunication != null)
            {
                // Subscribed after the initial copy, so this handler does not write those same
                // values straight back into the project.
                ModuleCommunication.PropertyChanged += ModuleCommunicationOnPropertyChanged;
            }
        }

        /// <summary>
        /// Runs on each project refresh and repeats the constructor's copy, with the same null
        /// guards.
        /// </summary>
        private void ProjectDataOnProjectRefresh()
        {
            if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null && ProjectData.J1939Data.J1939Info != null)
            {
                ModuleCommunication.J1939Address = (byte)ProjectData.J1939Data.J1939Info.SA;
                ModuleCommunication.BaudRate = ProjectData.J1939Data.J1939Info.Baud;
            }
        }

        private void ModuleCommunicationOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Ignores changes while the project has no J1939Data, but creates a missing J1939Info
            // so the first address or baud change has somewhere to be stored.
            if (sender is IModuleCommunicationInfo && ProjectData.J1939Data != null)
            {
                if (ProjectData.J1939Data.J1939Info == null)
                    ProjectData.J1939Data.J1939Info = new J1939Info();

                // Property names are matched as literal strings, so renaming either property on
                // the communication interface stops the sync without any error.
                if (e.PropertyName == "J1939Address")
                {
                    ProjectData.J1939Data.J1939Info.SA = ModuleCommunication.J1939Address;
                }
                if (e.PropertyName == "BaudRate")
                {
                    ProjectData.J1939Data.J1939Info.Baud = ModuleCommunication.BaudRate;
                }
            }
        }

        public IModuleCommunicationInfo ModuleCommunication { get { return _ModuleCommunication; } set { SetProperty(ref _ModuleCommunication, value); } }
        public Evdr0201Project ProjectData { get { return _ProjectData; } set { SetProperty(ref _ProjectData, value); } }

        public bool Online
        {
            get { return _Online; }
            set
            {
                SetProperty(ref _Online, value);
                // Offline is computed from _Online and has no setter, so its change notice has to
                // be raised here.
                FirePropertyChanged("Offline");
            }
        }

        public bool Offline { get { return !_Online; } }

        public bool CanLogOff
        {
            get { return _CanLogOff; }
            set { SetProperty(ref _CanLogOff, value); }
        }        
        
        /// <summary>
        /// Shown until a firmware check assigns FirmwareVersion.
        /// </summary>
        private string _FirmwareVersion = "--------";
        private string _ConnectionStatus = Resources.Strings.Evdr0201Text.ConnectionStatus_Offline;

        public string FirmwareVersion { get { return _FirmwareVersion; } set { SetProperty(ref _FirmwareVersion, value); } }
        public string ConnectionStatus { get { return _ConnectionStatus; } set { SetProperty(ref _ConnectionStatus, value); } }



        /// <summary>
        /// This method is used for a Firmware only LogOn
        /// </summary>
        public bool LogOnFirmwareCheck(bool canLogOff, ref string connectionStatus)
        {
            string errorMessage = "";
            Log.Trace("Begin Log On");

            if (ModuleCommunication.Enable())
            {
                // FirmwareVersion is taken from the text ReadVersion writes into errorMessage, not
                // from the integer it returns; the method reports true whenever Enable succeeds
                // and leaves Online, ConnectionStatus and LoggedOn untouched.
                int fwResult = AlmeTro.Modules.Evdr0201.Firmware.FirmwareVersion.ReadVersion(ModuleCommunication, ref errorMessage);
                FirmwareVersion = errorMessage;
            }
            else
            {
                Log.Error("Failed to enable CAN module");
                // On failure only the caller's connectionStatus is set; the ConnectionStatus
                // property and Online keep their previous values.
                connectionStatus = "Failed to enable CAN module.  ";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Log on for Device Monitor, Monitor with Logging or Firmware check only
        /// </summary>
        public bool LogOnMonitor(bool canLogOff, ref string connectionStatus)
        {
            Log.Trace("Begin Log On");

            if (ModuleCommunication.Enable())
            {
                ConnectionStatus = Evdr0201Text.ConnectionStatus_Online;
                // LoggedOn is raised before Online becomes true, so subscribers still see Online
                // false and Offline true.
                LoggedOn();
                Online = true;
                CanLogOff = canLogOff;
                return true;
            }
            else
            {
                Log.Error("Failed to enable CAN module.");
                connectionStatus = "Failed to enable CAN module.  ";
                return false;
            }
        }


        /// <summary>
        /// Same as LogOnMonitor except that it never raises LoggedOn.
        /// </summary>
        public bool LogOn(bool canLogOff, ref string connectionStatus)
        {
            Log.Trace("Begin Log On");

            if (ModuleCommunication.Enable())
            {
                ConnectionStatus = Evdr0201Text.ConnectionStatus_Online;
                Online = true;
                CanLogOff = canLogOff;
                return true;
            }
            else
            {
                Log.Error("Failed to enable CAN module.");
                connectionStatus = "Failed to enable CAN module.  ";
                return false;
            }
        }

        public void LogOff()
        {
            Log.Trace("Begin Log Off");
            // LoggedOff is raised first, while the module is still enabled and Online still true;
            // nothing checks that a log on happened before.
            LoggedOff();
            ConnectionStatus = Evdr0201Text.ConnectionStatus_Offline;
            ModuleCommunication.Disable();
            Online = false;
            CanLogOff = false;

        }
    }
}
