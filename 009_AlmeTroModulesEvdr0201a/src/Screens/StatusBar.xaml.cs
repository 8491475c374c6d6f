using System.ComponentModel.Composition;
using System.Windows.Controls;
using AlmeTro.Modules.Evdr0201a.Device;

namespace AlmeTro.Modules.Evdr0201a.Screens
{
    /// <summary>
    /// The module's status bar: connection status and firmware version of the device.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();
            DataContext = null;
        }

        [Import]
        private Evdr0201aDeviceInfo DeviceInfo
        {
            get { return DataContext as Evdr0201aDeviceInfo; }
            set { DataContext = value; }
        }
    }
}
