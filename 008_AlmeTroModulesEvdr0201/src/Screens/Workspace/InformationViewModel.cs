/*
 * Provides view-model state for the information screen: MEF injects the module communication info
 * and the device info through property imports, and each import is stored through the base class's
 * SetProperty. The constructor does no setup, so both values are null until composition assigns
 * them.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Evdr0201;
using AlmeTro.Modules.Evdr0201.Device;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.XmlSerializer;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Serialization;

namespace AlmeTro.Modules.Evdr0201.Screens.Workspace
{
  [Export]
  public class InformationViewModel : Evdr0201WorkspaceBaseViewModel
  {
    IModuleCommunicationInfo _ModuleCommunication;
    Evdr0201DeviceInfo _DeviceInfo;

    /*
     * Constructor
     */
    public InformationViewModel()
    {}

    [Import]
    public IModuleCommunicationInfo ModuleCommunication
    {
      get { return _ModuleCommunication; }
      set { SetProperty (ref _ModuleCommunication, value); }
    }

    [Import]
    public Evdr0201DeviceInfo DeviceInfo
    {
      get { return _DeviceInfo; }
      set { SetProperty (ref _DeviceInfo, value); }
    }
  }
}
