/*
 * Holds one module's connection state for data binding: the communication interface, project data,
 * online flag, firmware text and status text, each raising change notifications through
 * SetProperty. LogOn enables the communication module and, on success, raises LoggedOn and marks
 * the device online. LogOff raises LoggedOff, disables the module and marks the device offline.
 * MEF builds the instance through the importing constructor, which supplies the project and the
 * communication interface.
 */
using DmcLib.Events;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.MITEZA.Resources.Strings;
using AlmeTro.Modules.MITEZA.XmlSerializer;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.MITEZA.Device
{
    [Export]
    public class MITEZADeviceInfo : NotifyPropertyChanged
    {
        public delegate void LogOnHandler();
        public delegate void LogOffHandler();
        /// <summary>
        /// Both events start with an empty handler, so LogOn and LogOff can raise them without a
        /// null check.
        /// </summary>
        public event LogOnHandler LoggedOn = () => { };
        public event LogOffHandler LoggedOff = () => { };
        private IModuleCommunicationInfo _ModuleCommunication;
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value, "ModuleCommunication"); }
        }

        private MITEZAProject _ProjectData;
        public MITEZAProject ProjectData
        {
            get { return _ProjectData; }
            set { SetProperty(ref _ProjectData, value, "ProjectData"); }
        }

        private bool _Online;
        public bool Online
        {
            get
            {
                return _Online;
            }
            set
            {
                // Offline is computed from _Online, so its change notice has to be raised by hand
                // after each Online set.
                SetProperty(ref _Online, value, "Online");
                FirePropertyChanged("Offline");
            }
        }

        public bool Offline
        {
            get { return !_Online; }
        }

        [ImportingConstructorAttribute]
        public MITEZADeviceInfo(MITEZAProject project, IModuleCommunicationInfo moduleCommunication)
        {
            ProjectData = project;
            ModuleCommunication = moduleCommunication;
        }

        /// <summary>
        /// Dashes are shown until something assigns a version; nothing in this class does.
        /// </summary>
        private string _FirmwareVersion = "--------";
        public string FirmwareVersion
        {
            get
            {
                return _FirmwareVersion;
            }
            set
            {
                SetProperty(ref _FirmwareVersion, value, "FirmwareVersion");
            }
        }

        private string _ConnectionStatus = MITEZAText.ConnectionStatus_Offline;
        public string ConnectionStatus
        {
            get
            {
                return _ConnectionStatus;
            }
            set
            {
                SetProperty(ref _ConnectionStatus, value, "ConnectionStatus");
            }
        }

        /// <summary>
        /// On success LoggedOn is raised before the status, Online and CanLogOff are updated. On
        /// failure only the ref argument gets the error text, and the ConnectionStatus property and
        /// Online are left unchanged.
        /// </summary>
        public bool LogOn(bool canLogOff, ref string connectionStatus)
        {
            DmcLib.Logging.DmcObject.Log.Trace("Begin Log On");
            if (ModuleCommunication.Enable()==true)
            {
                LoggedOn();
                ConnectionStatus = MITEZAText.ConnectionStatus_Online;
                Online = true;
                CanLogOff = canLogOff;
                return true;
            }
            DmcLib.Logging.DmcObject.Log.Error("Failed to enable CAN module.");
            connectionStatus = "Failed to enable CAN module.  ";
            return false;
        }

        /// <summary>
        /// Runs whether or not the device is online; LoggedOff handlers run while the module is
        /// still enabled, before Disable.
        /// </summary>
        public void LogOff()
        {
            DmcLib.Logging.DmcObject.Log.Trace("Begin Log Off");
            LoggedOff();
            ConnectionStatus = MITEZAText.ConnectionStatus_Offline;
            ModuleCommunication.Disable();
            Online = false;
            CanLogOff = false;
        }


        /// <summary>
        /// When switching between demo data and offline modes we need
        /// to know if we should allow logging off.  The idea is to
        /// prevent the comm module being closed when in demo mode.
        /// </summary>
        private bool _CanLogOff;
        public bool CanLogOff
        {
            get
            {
                return _CanLogOff;
            }
            set
            {
                SetProperty(ref _CanLogOff, value, "CanLogOff");
            }
        }
    }
}
