/*
 * Base for this module's workspace screens. It receives the project and device objects through MEF
 * imports and passes project refreshes and device logon and logoff events to overridable members.
 * It also ties view-model properties to project parameters: a derived getter calls
 * GetAndMonitorParameter with an SPN, the caller's name is recorded, and any later change on that
 * Parm raises PropertyChanged for every property recorded under its SPN. Range checks throw
 * ArgumentException for setters to use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.Evdr0201a.Device;
using AlmeTro.Modules.Evdr0201a.Enums;
using AlmeTro.Modules.Evdr0201a.XmlSerializer;
using AlmeTro.Infrastructure;
using AlmeTro.Infrastructure.Utilities;
using AlmeTro.Infrastructure.Enums;
using DmcLib.Wpf.Commands;
using System.Windows;
using AlmeTro.Modules.Evdr0201a.Firmware;
using DmcLib.Logging;
using Microsoft.Win32;
using AlmeTro.Modules.Evdr0201a.Resources.Strings;

namespace AlmeTro.Modules.Evdr0201a.Screens.Workspace
{
    /// <summary>
    /// Module's top level ViewModel which acts at the Screens container
    /// </summary>
    
    public abstract class Evdr0201aWorkspaceBaseViewModel : WorkspaceBaseViewModel
    {
        #region Fields

        private Evdr0201aProject _ProjectData;
        private Evdr0201aDeviceInfo _DeviceInfo;

        #endregion
        #region Properties

        [Import]
        public Evdr0201aProject ProjectData
        {
            get { return _ProjectData; }
            // Moves the ProjectRefreshed subscription from the old project to the new one, so only
            // the current project triggers a refresh.
            set
            {
                if(_ProjectData != null)
                    _ProjectData.ProjectRefreshed -= ProjectDataOnProjectRefresh;
                SetProperty(ref _ProjectData, value);
                _ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;
            }
        }

        [Import]
        public Evdr0201aDeviceInfo DeviceInfo
        {
            get { return _DeviceInfo; }
            // Hooks the new device's logon and logoff events to the virtual LoggedOn and LoggedOff
            // so derived screens can react; a null value is stored without hooking.
            set 
            {
                if (value != null)
                {
                    value.LoggedOn += LoggedOn;
                    value.LoggedOff += LoggedOff;
                }
                SetProperty(ref _DeviceInfo, value);
            }
        }

        #endregion

        #region Event handlers
        /// <summary>
        /// An empty property name tells WPF bindings that every property changed, so all values are
        /// read again after a project refresh.
        /// </summary>
        protected virtual void ProjectDataOnProjectRefresh()
        {
            FirePropertyChanged(string.Empty);
        }
        #endregion

        #region Functions

        /// <summary>
        /// Returns the first Parm in ProjectData.Control with the given SPN, or null when there is
        /// no project or no match. Called from a property, CallerMemberName supplies that
        /// property's name; the (SPN, name) pair is stored once, and the handler is removed before
        /// being added so repeated getter calls never subscribe twice.
        /// </summary>
        protected Parm GetAndMonitorParameter(SPN spn, [CallerMemberName] string property = null)
        {
            Parm p = null;
            // Find the Parm in the project
            if (ProjectData != null)
            {
                p = ProjectData.Control.FirstOrDefault(x => x.Spn == (uint)spn);
                // Monitor it for changes
                if (null != property && null != p)
                {
                    var found = _MonitoredSpns.FirstOrDefault(prop => prop.Key == spn && prop.Value == property);
                    // A real match can't equal the default pair because property is non-null here,
                    // so default means not yet recorded.
                    if (found.Equals(default(KeyValuePair<SPN, string>)))
                        _MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));
                    p.PropertyChanged -= MonitoredParmChanged;
                    p.PropertyChanged += MonitoredParmChanged;
                }
            }
            return p;
        }

        /// <summary>
        /// Reacts to any property change on the Parm, not a specific one, and notifies each
        /// property registered for its SPN; one SPN may feed several properties.
        /// </summary>
        private void MonitoredParmChanged(object sender, PropertyChangedEventArgs e)
        {
            var parm = sender as Parm;
            if (parm != null)
            {
                // Find the properties monitoring this spn and notify them that they changed
                foreach (var prop in _MonitoredSpns.Where(prop => prop.Key == (SPN)parm.Spn))
                {
                    FirePropertyChanged(prop.Value);
                }
            }
        }

        /// <summary>
        /// Both bounds are inclusive: with 0 and 10, a value of 10 passes and 10.5 throws.
        /// </summary>
        protected void CheckLimits(decimal value, decimal low, decimal high)
        {
            if (value < low || value > high)
                throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }

        /// <summary>
        /// Values above 65535 throw; below 61440, the low 8 bits held in highByte must equal
        /// J1939Address. Example: 0xEF05 (61189) passes with address 5 and throws with address 6,
        /// while 65280 only has to meet the upper limit.
        /// </summary>
        protected void CheckPGNLimits(decimal value, decimal J1939Address)
        {
            var highByte = (uint)value & 0x0FF;
            if (value > 65535)
            { throw new ArgumentException(string.Format("Value must be less than {0}.", 65535)); }
            if (value < 61440 && highByte != J1939Address)
            { throw new ArgumentException(string.Format("PGN's less than 61440 must be of PDU1 format")); }
        }


        /// <summary>
        /// Falls back to ZeroToFiveVolts when no project or parameter is found; otherwise casts the
        /// parameter's DefaultValue.
        /// </summary>
        protected InputConfigurationMode GetAndMonitorInputConfigurationMode([CallerMemberName] string property = null)
        {
            var parm = GetAndMonitorParameter(SPN.InputConfigurationMode, property);
            return parm != null ? (InputConfigurationMode)parm.DefaultValue : InputConfigurationMode.ZeroToFiveVolts;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Called when the device has logged on
        /// </summary>
        public virtual void LoggedOn()
        {
            // Empty Placeholder
        }

        /// <summary>
        /// Like LoggedOn, an empty hook for derived screens, reached through the DeviceInfo
        /// LoggedOff subscription.
        /// </summary>
        public virtual void LoggedOff()
        {
            // Empty Placeholder
        }

        #endregion

        /// <summary>
        /// (SPN, property name) pairs filled by GetAndMonitorParameter and read by
        /// MonitoredParmChanged; entries are only ever added.
        /// </summary>
        private readonly List<KeyValuePair<SPN, string>> _MonitoredSpns = new List<KeyValuePair<SPN, string>>();

    }
}
