/*
 * Ribbon tab commands that move the project's Control parameters between the application and a
 * connected device over J1939. Reading and writing follow the same sequence: a firmware-checked
 * log-on, a monitor-mode request whose reply must echo the monitor-mode SPN, a connection check,
 * then one proprietary read or RAM write per parameter. Both end with a log-off and a message box.
 * All handlers share the imported ModuleCommunication, DeviceInfo and ProjectData. The LogOn and
 * LogOff commands let the user open or end a monitor session by hand.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Input;
using DmcLib.Logging;
using DmcLib.Wpf.Commands;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.Enums;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Modules.Evdr0201.Device;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using NLog;

namespace AlmeTro.Modules.Evdr0201.Screens {
  #region Export RibbonTabViewModel

  /// <summary>
  ///   The ribbon tab view model.
  /// </summary>
  [Export]
  public class RibbonTabViewModel : RibbonTabBaseViewModel {
    /// <summary>
    /// Imported directly into the field, so the J1939 request calls that use _ModuleCommunication
    /// and the later calls through ModuleCommunication reach the same object.
    /// </summary>
    [Import]
    private IModuleCommunicationInfo _ModuleCommunication;
    private Evdr0201DeviceInfo _DeviceInfo;
    private Evdr0201Project _ProjectData;

    /// <summary>
    ///   Gets/Sets the view ModuleCommunicationInfo reference.
    /// </summary>
    public IModuleCommunicationInfo ModuleCommunication {
      get { return _ModuleCommunication; }
      set { SetProperty(ref _ModuleCommunication, value); }
    }

    /// <summary>
    ///   Gets/Sets the view DeviceInfo reference.
    /// </summary>
    [Import]
    public Evdr0201DeviceInfo DeviceInfo {
      get { return _DeviceInfo; }
      set { SetProperty(ref _DeviceInfo, value); }
    }

    [Import]
    public Evdr0201Project ProjectData {
      get { return _ProjectData; }
      set { SetProperty(ref _ProjectData, value); }
    }

    #region Commands

    /// <summary>
    ///   Gets the ReadFromDeviceCommand.
    /// </summary>
    public ICommand ReadFromDeviceCommand { get; private set; }

    /// <summary>
    ///   Gets the WriteToDeviceCommand.
    /// </summary>
    public ICommand WriteToDeviceCommand { get; private set; }

    /// <summary>
    ///   Gets the LogOnCommand.
    /// </summary>
    public ICommand LogOnCommand { get; private set; }

    /// <summary>
    ///   Gets the LogOffCommand.
    /// </summary>
    public ICommand LogOffCommand { get; private set; }

    #endregion

    #region Construction

    /// <summary>
    ///   Initializes a new instance of the <see cref="RibbonTabViewModel" /> class.
    /// </summary>
    public RibbonTabViewModel() {
      // Each command runs one of the private handlers below, and none of the handlers reads the
      // command parameter.
      ReadFromDeviceCommand = new RelayCommand(ReadFromDevice);
      WriteToDeviceCommand = new RelayCommand(WriteToDevice);
      LogOnCommand = new RelayCommand(LogOn);
      LogOffCommand = new RelayCommand(LogOff);
    }

    #endregion

    #region Methods

    private void ReadFromDevice(object o) {
      var sError = "";

      // Without a project the whole read is skipped with no log-on and no message box.
      if (ProjectData != null) {
        Log.Trace("Read From Device");
        var bresponse = false;

        // LogOnFirmwareCheck may fill sError, and that text is placed in front of the final
        // success or failure message either way.
        if (DeviceInfo.LogOnFirmwareCheck(false, ref sError)) {
          var recData = new byte[9];
          // register request monitor mode
          var nMov =
            _ModuleCommunication.J1939Request59904(Constants.j1939MonitorModeSieve, ref recData,
              _ModuleCommunication.J1939Address, Constants.j1939MonitorModeSieveSize, Constants.j1939Monitormode);
          if (nMov > 0) {
            // The reply's first three bytes hold the SPN low byte first, and only the low 5 bits
            // of the third byte count, giving 21 bits; for example bytes 0x34, 0x12, 0xE5 give
            // 0x05 << 16 | 0x1234 = 0x051234.
            var requrestedspn = (uint) (recData[0] | recData[1] << 8 | (recData[2] & 0x1F) << 16);
            // A reply naming any other SPN leaves bresponse false, so the user sees "Upload
            // failed".
            if (requrestedspn == (uint) Spn.MonitorMode) {
              if (ModuleCommunication.IsConnected()) {
                bresponse = true;
                // One 255-byte buffer is reused, and it is cleared before each read so bytes left
                // from a longer earlier value cannot reach the converter.
                var data = new byte[255];
                foreach (var parm in ProjectData.Control) {
                  Array.Clear(data, 0, 255);
                  var nret =
                    ModuleCommunication.J1939ProprietaryRead(parm.Spn, ref data, Constants.j1939ProprietaryDefaultMaxWaitMs,
                      Constants.j1939DefaultRetries);
                  // A positive return counts as a successful read.
                  if (nret > 0) {
                    parm.DefaultValue = DataConverter.ConvertFromNetworkData((DataType) parm.DataType, data);
                  }
                  else if (nret < 1 && parm.Spn == (uint) Spn.ScalingFactor) {
                    // This happens when using older version of hardware, just put in correct value that would have been read and continue.             
                    parm.DefaultValue = 3;
                  }
                  else {
                    // Any other failed read ends the loop; parameters read before it keep their
                    // new values, but ProjectRefresh is not called.
                    bresponse = false;
                    Log.Error("Failed to read configuration from device.");
                    break;
                  }
                }
              }
            }
          }
        }

        // Log-off runs on every path past the project check, including a failed log-on or a wrong
        // monitor-mode reply.
        DeviceInfo.LogOff();
        if (bresponse) {
          // The project is refreshed only when every parameter was read or, for the scaling
          // factor, substituted.
          ProjectData.ProjectRefresh();

          System.Windows.MessageBox.Show($"{sError} Upload succeeded.", "",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
        }
        else {
          System.Windows.MessageBox.Show($"{sError} Upload failed.", "",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }
      }
    }

    private void WriteToDevice(object o) {
      var sError = "";
      if (ProjectData != null) {
        Log.Trace("Write to device");
        // Answering anything but Yes returns before any log-on, so no log-off or result message
        // follows.
        if (System.Windows.MessageBox.Show("Download configuration?", "",
              System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question) !=
            System.Windows.MessageBoxResult.Yes) {
          Log.Trace("Write cancelled by user");
          return;
        }
        var recData = new byte[9];
        int nMov;
        var bresponse = false;
        if (DeviceInfo.LogOnFirmwareCheck(false, ref sError)) {
          // register request monitor mode
          nMov =
            _ModuleCommunication.J1939Request59904(Constants.j1939MonitorModeSieve, ref recData,
              _ModuleCommunication.J1939Address, Constants.j1939MonitorModeSieveSize, Constants.j1939Monitormode);
          if (nMov > 0) {
            var requrestedspn = (uint) (recData[0] | recData[1] << 8 | (recData[2] & 0x1F) << 16);
            if (requrestedspn == (uint) Spn.MonitorMode) {
              if (ModuleCommunication.IsConnected()) {
                bresponse = true;
                foreach (var parm in ProjectData.Control) {
                  // The outgoing bytes come from each parameter's DefaultValue, encoded by its
                  // DataType.
                  var data = DataConverter.ConvertToNetworkData((DataType) parm.DataType, parm.DefaultValue);
                  if (ModuleCommunication.J1939ProprietaryWriteRam(parm.Spn, data,
                        Constants.j1939ProprietaryDefaultMaxWaitMs,
                        Constants.j1939DefaultRetries) > 0) {
                    continue;
                  }

                  // A failed scaling-factor write is skipped and still allows the download to
                  // report success.
                  if (parm.Spn == (uint) Spn.ScalingFactor) {
                    // If DM1 data timed out and has to deal with older hardware.
                    continue;
                  }

                  // Any other failed write ends the loop; parameters already written to device RAM
                  // keep their new values.
                  bresponse = false;
                  break;
                }
              }
            }
          }
        }

        DeviceInfo.LogOff();
        if (bresponse) {
          System.Windows.MessageBox.Show($"{sError} Download succeeded.", "",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.None);
        }
        else {
          System.Windows.MessageBox.Show($"{sError} Download failed.", "",
            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
        }
      }
    }

    private void LogOn(object o) {
      var sError = "";
      // The monitor log-on reports only failure; a successful connection shows nothing.
      if (!DeviceInfo.LogOnMonitor(true, ref sError)) {
        System.Windows.MessageBox.Show(sError + " Connection failed.", "", System.Windows.MessageBoxButton.OK,
          System.Windows.MessageBoxImage.Hand);
      }
    }

    private void LogOff(object o) {
      // Logs off without checking whether a session is open.
      DeviceInfo.LogOff();
    }

    #endregion
  }

  #endregion
}
