/*
 * Base for the module's workspace screens: it takes the shared project and device info by import
 * and passes their events to overridable handlers. A project refresh raises a change notification
 * for every property. Log on and log off events reach the empty virtual LoggedOn and LoggedOff for
 * subclasses to override, and CheckLimits gives them an inclusive range check.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Workspace
{
    using System;
    using System.ComponentModel.Composition;
    using DmcLib.Wpf.Commands;
    using AlmeTro.Infrastructure.ModuleRequirements;
    using AlmeTro.Modules.Ecuxxxx.Device;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

    public abstract class EcuxxxxWorkspaceBaseViewModel : WorkspaceBaseViewModel
    {
        #region Properties

        [Import]
        public Project ProjectData
        {
            get
            {
                return _ProjectData;
            }

            set
            {
                // Unsubscribes from the previous project before the swap so that a replaced
                // project no longer refreshes this screen.
                if (_ProjectData != null)
                    _ProjectData.ProjectRefreshed -= ProjectDataOnProjectRefresh;

                SetProperty(ref _ProjectData, value);

                _ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;
            }
        }
        private Project _ProjectData;


        [Import]
        public EcuxxxxDeviceInfo DeviceInfo
        {
            get
            {
                return _DeviceInfo;
            }

            set
            {
                // Subscribes to the log on and log off events before storing the value; a null
                // value is stored without subscribing.
                if (value != null)
                {
                    value.LoggedOn += new EcuxxxxDeviceInfo.LogOnHandler(LoggedOn);
                    value.LoggedOff += new EcuxxxxDeviceInfo.LogOffHandler(LoggedOff);
                }
                SetProperty(ref _DeviceInfo, value);
            }
        }
        private EcuxxxxDeviceInfo _DeviceInfo;

        #endregion //Properties

        #region Methods
        protected virtual void ProjectDataOnProjectRefresh(object sender, EventArgs e)
        {
            // By the INotifyPropertyChanged convention, an empty name marks every property as
            // changed, so bindings re-read the refreshed project.
            FirePropertyChanged(string.Empty);
        }

        protected void CheckLimits(decimal value, decimal low, decimal high)
        {
            // Both bounds are inclusive: with low 0 and high 100, a value of 100 passes and 100.5
            // throws "Value must be between 0 and 100."
            if (value < low || value > high)
                throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }
        #endregion //Methods
        public virtual void LoggedOn(object sender, EventArgs e)
        {
        }

        public virtual void LoggedOff(object sender, EventArgs e)
        {
        }
    }
}
