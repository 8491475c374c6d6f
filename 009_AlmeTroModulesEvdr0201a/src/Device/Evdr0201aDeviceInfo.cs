/*
 * Tracks the connection state of one device and keeps the J1939 source address and baud rate in
 * step between the project data and the CAN module interface. The constructor copies the project
 * values into the module, then subscribes to project refreshes (project to module) and to module
 * property changes (module to project). The log-on methods need the module to enable and then set
 * ConnectionStatus, Online and CanLogOff; LogOnFirmwareCheck also needs a successful firmware
 * read, and LogOnMonitor also raises LoggedOn. LogOff raises LoggedOff, disables the module and
 * resets that state.
 */
using System;
using System.ComponentModel.Composition;
using DmcLib.Logging;
using DmcLib.Events;

using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201a.Enums;
using AlmeTro.Modules.Evdr0201a.Resources.Strings;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;
using AlmeTro.Modules.Evdr0201a.Firmware;


namespace AlmeTro.Modules.Evdr0201a.Device
{
  /// <summary>
  /// Holds information about the current Evdr0201a Device connection
  /// </summary>
  [Export]
  public class Evdr0201aDeviceInfo : NotifyPropertyChanged
  {
    public delegate void LogOnHandler ();
    public delegate void LogOffHandler();

    /// <summary>
    /// Starts with an empty delegate so it can be invoked directly without checking for
    /// subscribers; in this class only LogOnMonitor raises it.
    /// </summary>
    public event LogOnHandler LoggedOn = delegate { };

    /// <summary>
    /// Also starts with an empty delegate; LogOff invokes it before anything else is changed.
    /// </summary>
    public event LogOffHandler LoggedOff = delegate { };

    #region Public Members

    /// <summary>
    /// An interface to the CAN module used by this device
    /// </summary>
    public IModuleCommunicationInfo ModuleCommunication
    {
      get
      {
        return _ModuleCommunication;
      }
      set
      {
        SetProperty( ref _ModuleCommunication, value, "ModuleCommunication" );
      }
    }

    /// <summary>
    /// Reference to the project data
    /// </summary>
    public Evdr0201aProject ProjectData
    {
      get
      {
        return _ProjectData;
      }
      set
      {
        SetProperty( ref _ProjectData, value, "ProjectData" );
      }
    }

    /// <summary>
    /// Indicates there is an online connection to a device
    /// </summary>
    public bool Online
    {
      get
      {
        return _Online;
      }
      set
      {
        SetProperty( ref _Online, value, "Online" );
        // Offline is computed from _Online, so its change notification has to be raised here by
        // hand; it is raised even when SetProperty finds the value unchanged.
        FirePropertyChanged( "Offline" );
      }
    }

    /// <summary>
    /// Indicates there is an offline connection to a device
    /// </summary>
    public bool Offline
    {
      get
      {
        return !_Online;
      }
    }

    /// <summary>
    /// Indicates the logOff overlay should be made available
    /// </summary>
    public bool CanLogOff
    {
      get
      {
        return _CanLogOff;
      }
      set
      {
        SetProperty( ref _CanLogOff, value, "CanLogOff" );
      }
    }
    
    
    #endregion Public Members

    #region Private Members

    private IModuleCommunicationInfo _ModuleCommunication;

    private Evdr0201aProject _ProjectData;

    private bool _Online;

    private bool _CanLogOff;
     
    #endregion Private Members

    #region Public Members
    /// <summary>
    /// Firmware version of the module
    /// </summary>
    public string FirmwareVersion
    {
      get
      {
        return _FirmwareVersion;
      }
      set
      {
        SetProperty( ref _FirmwareVersion, value, "FirmwareVersion" );
      }
    }

    /// <summary>
    /// Production Id of the module
    /// </summary>
    public string ProductionID
    {
      get
      {
        return _ProductionID;
      }
      set
      {
        SetProperty( ref _ProductionID, value, "ProductionID" );
      }
    }

    /// <summary>
    /// Connection status to the CAN module
    /// </summary>
    public string ConnectionStatus
    {
      get
      {
        return _ConnectionStatus;
      }
      set
      {
        SetProperty( ref _ConnectionStatus, value, "ConnectionStatus" );
      }

    } 
    #endregion Public Members

    #region Private Members

    /// <summary>
    /// Placeholder text kept until LogOnFirmwareCheck assigns the version read from the module.
    /// </summary>
    private string _FirmwareVersion = "--------";

    private string _ProductionID = "--------";

    /// <summary>
    /// Starts offline to match _Online being false; the log-on and log-off methods switch between
    /// the Online and Offline resource strings.
    /// </summary>
    private string _ConnectionStatus = Evdr0201aText.ConnectionStatus_Offline;


    #endregion Private Members

    /// <summary>
    /// Instantiates a new EV-D-R-0201a DeviceInfo object
    /// </summary>
    /// <param name="moduleCommunication">A ModuleCommunicationInfo object that has been configured for the Evdr0201a module</param>
    [ImportingConstructor]
    public Evdr0201aDeviceInfo ( Evdr0201aProject project, IModuleCommunicationInfo moduleCommunication)
    {
      this.ProjectData = project;
      this.ModuleCommunication = moduleCommunication;
      if (ProjectData != null)
      {
        ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;
        // The project values are pushed into the module before the PropertyChanged subscription
        // below, so this first copy is not handled by ModuleCommunicationOnPropertyChanged.
        if (ModuleCommunication!=null && ProjectData!=null && ProjectData.J1939Data!=null &&  ProjectData.J1939Data.J1939Info!=null)
        {
          ModuleCommunication.J1939Address = (byte)ProjectData.J1939Data.J1939Info.SA;
          ModuleCommunication.BaudRate = ProjectData.J1939Data.J1939Info.Baud;
        }
      }

      if (ModuleCommunication != null)
      {
        ModuleCommunication.PropertyChanged += ModuleCommunicationOnPropertyChanged;
      }
    }

    /// <summary>
    /// Copies the source address and baud rate from the project into the module; nothing is copied
    /// if any link in the chain is null.
    /// </summary>
    private void ProjectDataOnProjectRefresh ()
    {
      if (ModuleCommunication != null && ProjectData != null && ProjectData.J1939Data != null && ProjectData.J1939Data.J1939Info != null)
      {
        ModuleCommunication.J1939Address = (byte)ProjectData.J1939Data.J1939Info.SA;
        ModuleCommunication.BaudRate = ProjectData.J1939Data.J1939Info.Baud;
      }
    }

    /// <summary>
    /// Copies module changes back into the project, the opposite direction to
    /// ProjectDataOnProjectRefresh; property names other than J1939Address and BaudRate are
    /// ignored.
    /// </summary>
    private void ModuleCommunicationOnPropertyChanged ( object sender, System.ComponentModel.PropertyChangedEventArgs e )
    {
      if (sender is IModuleCommunicationInfo && ProjectData != null && ProjectData.J1939Data!=null)
      {
        // An empty J1939Info is created whenever it is missing, even for a property change that is
        // then ignored, so the assignments below always have a target.
        if (ProjectData.J1939Data.J1939Info == null) ProjectData.J1939Data.J1939Info = new J1939Info();
        if (e.PropertyName=="J1939Address")
        {
          ProjectData.J1939Data.J1939Info.SA = ModuleCommunication.J1939Address;

        }
        if (e.PropertyName=="BaudRate")
        {
          ProjectData.J1939Data.J1939Info.Baud = ModuleCommunication.BaudRate;
        }
      }
    }



    /// <summary>
    /// Requires ModuleCommunication to be set. ReadVersion returning 1 means success, -2 means a
    /// firmware mismatch, and any other value is reported as no response.
    /// </summary>
    public bool LogOnFirmwareCheck ( bool canLogOff, ref string connectionStatus )
    {
      String firmwareVersion = "";
      Log.Trace( "Begin Log On" );
      if (ModuleCommunication.Enable())
      {
        int value = Firmware.FirmwareVersion.ReadVersion( ModuleCommunication, ref firmwareVersion );
        // Stored before the result is checked, so the text from ReadVersion is kept even when the
        // log-on fails.
        FirmwareVersion = firmwareVersion;
        if (value == 1)
        {
          ConnectionStatus = Evdr0201aText.ConnectionStatus_Online;
          Online = true;
          CanLogOff = canLogOff;
          connectionStatus = "Logged On.  ";
          return true;
        }
        else
          if (value == -2)
          {
            Log.Error( "Firmware does not match" );
            connectionStatus = "Firmware does not match.  ";
            return false;
          }
          else
          {
            Log.Error( "Unit did not respond" );
            connectionStatus = "Unit did not respond.  ";
            return false;
          }
      }
      else
      {
        Log.Error( "Failed to enable CAN module" );
        connectionStatus = "Failed to enable CAN module.  ";
        return false;
      }
    }

    /// <summary>
    /// Works like LogOn but also raises LoggedOn; the event fires before Online is set, so handlers
    /// still see Online false and Offline true.
    /// </summary>
    public bool LogOnMonitor(bool canLogOff, ref string connectionStatus)
    {
      Log.Trace("Begin Log On");
      if (ModuleCommunication.Enable())
      {
        ConnectionStatus = Evdr0201aText.ConnectionStatus_Online;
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


    //
    // The Log On procedure only checks if the CanModule enables
    // This device does not verify it!
    public bool LogOn ( bool canLogOff, ref string connectionStatus )
    {
      // Success depends only on the CAN module enabling: no firmware check is made, and on success
      // connectionStatus is left as the caller passed it.
      Log.Trace( "Begin Log On" );
      if (ModuleCommunication.Enable())
      {
        ConnectionStatus = Evdr0201aText.ConnectionStatus_Online;
        Online = true;
        CanLogOff = canLogOff;
        return true;
      }
      else
      {
        Log.Error( "Failed to enable CAN module." );
        connectionStatus = "Failed to enable CAN module.  ";
        return false;
      }
    }

    /// <summary>
    /// Alert an active device program to log off and return to offline state
    /// </summary>
    public void LogOff ()
    {
      // LoggedOff handlers run while the module is still enabled and Online is still true; only
      // afterwards are the status reset and the module disabled.
      Log.Trace( "Begin Log Off" );
      LoggedOff();
      ConnectionStatus = Evdr0201aText.ConnectionStatus_Offline;
      ModuleCommunication.Disable();
      Online = false;
      CanLogOff = false;
    }

  }//End class Evdr0201aDeviceInfo

}//End namespace AlmeTro.Modules.Evdr0201a.Device
