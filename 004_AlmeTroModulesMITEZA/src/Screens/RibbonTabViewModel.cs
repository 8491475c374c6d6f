/*
 * A MEF-exported ribbon tab view model. Its log-on and log-off commands call the imported
 * MITEZADeviceInfo, and a failed log-on is reported in a message box.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Input;

using DmcLib.Wpf.Commands;

using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.MITEZA.Device;

namespace AlmeTro.Modules.MITEZA.Screens
{
    [Export]
    public class RibbonTabViewModel : RibbonTabBaseViewModel
    {
        private MITEZADeviceInfo _DeviceInfo;

        /// <summary>
        /// Set by MEF composition; both commands use it without a null check, so they rely on it
        /// being set first.
        /// </summary>
        [Import]
        public MITEZADeviceInfo DeviceInfo
        {
            get { return _DeviceInfo; }
            set { SetProperty(ref _DeviceInfo, value); }
        }

        public ICommand LogOnCommand { get; private set; }
        public ICommand LogOffCommand { get; private set; }

        public RibbonTabViewModel()
        {
            LogOnCommand = new RelayCommand(LogOn);
            LogOffCommand = new RelayCommand(LogOff);
        }

        private void LogOn(object o)
        {
            string status = "";
            // A false return means failure, with status holding the reason, which is shown
            // followed by " Connection failed.".
            if (!DeviceInfo.LogOn(true, ref status))
            {
                MessageBox.Show(status + " Connection failed.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void LogOff(object o)
        {
            DeviceInfo.LogOff();
        }
    }
}
