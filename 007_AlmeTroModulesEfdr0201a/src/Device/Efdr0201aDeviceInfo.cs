using System.ComponentModel.Composition;
using DmcLib.Events;

namespace AlmeTro.Modules.Efdr0201a.Device
{
  /// <summary>
  /// Holds information about the current Efdr0201a Device connection
  /// </summary>
  [Export]
  public class Efdr0201aDeviceInfo : NotifyPropertyChanged
  {
    private string _FirmwareVersion = "--------";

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
  }
}
