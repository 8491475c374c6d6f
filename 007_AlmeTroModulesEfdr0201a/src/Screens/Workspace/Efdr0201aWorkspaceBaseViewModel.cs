/*
 * Base for the module's workspace view models, giving them the imported project and device
 * information. A derived property getter calls GetAndMonitorParameter, which finds the Control
 * parameter by SPN, records the SPN with the calling member's name and subscribes to the
 * parameter's PropertyChanged. When that parameter changes, MonitoredParmChanged raises
 * PropertyChanged for every property recorded for its SPN. A project refresh raises a change with
 * an empty property name, which WPF bindings read as all properties changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.CompilerServices;
using AlmeTro.Infrastructure.ModuleRequirements;
using AlmeTro.Modules.Efdr0201a.Device;
using AlmeTro.Modules.Efdr0201a.Enums;
using AlmeTro.Modules.Efdr0201a.XmlSerializer;

namespace AlmeTro.Modules.Efdr0201a.Screens.Workspace
{
    /// <summary>
    /// Module's top level ViewModel which acts at the Screens container
    /// </summary>
    public abstract class Efdr0201aWorkspaceBaseViewModel : WorkspaceBaseViewModel
    {
        #region Fields

        private Efdr0201aProject _ProjectData;
        private Efdr0201aDeviceInfo _DeviceInfo;
        /// <summary>
        /// Unique pairs of SPN and the property that reads it; pairs are added on first read and
        /// never removed.
        /// </summary>
        private readonly List<KeyValuePair<SPN, string>> _MonitoredSpns = new List<KeyValuePair<SPN, string>>();

        #endregion
        #region Properties

        [Import]
        public Efdr0201aProject ProjectData
        {
            get { return _ProjectData; }
            set
            {
                // The handler is removed from the old project before the swap so its refreshes
                // stop reaching this view model; the new value must not be null because it is
                // subscribed to directly.
                if(_ProjectData != null)
                    _ProjectData.ProjectRefreshed -= ProjectDataOnProjectRefresh;
                SetProperty(ref _ProjectData, value);
                _ProjectData.ProjectRefreshed += ProjectDataOnProjectRefresh;
            }
        }

        [Import]
        public Efdr0201aDeviceInfo DeviceInfo
        {
            get { return _DeviceInfo; }
            set { SetProperty(ref _DeviceInfo, value); }
        }

        #endregion

        #region Event handlers
        protected virtual void ProjectDataOnProjectRefresh()
        {
            FirePropertyChanged(string.Empty);
        }
        #endregion

        #region Functions

        protected Parm GetAndMonitorParameter(SPN spn, [CallerMemberName] string property = null)
        {
            Parm p = null;
            // Find the Parm in the project
            if (ProjectData != null)
            {
                // Matches the parameter's Spn against the enum's uint value and gives null when no
                // Control parameter has it; Control must be set, and CloseModule clears it.
                p = ProjectData.Control.FirstOrDefault(x => x.Spn == (uint)spn);
                // Monitor it for changes
                if (null != property && null != p)
                {
                    var found = _MonitoredSpns.FirstOrDefault(prop => prop.Key == spn && prop.Value == property);
                    // A default pair has a null property name, and the name here is never null, so
                    // equality with default only means no pair was found.
                    if (found.Equals(default(KeyValuePair<SPN, string>)))
                        _MonitoredSpns.Add(new KeyValuePair<SPN, string>(spn, property));
                    // Removing the handler before adding it keeps one subscription per Parm, even
                    // though a getter can run many times.
                    p.PropertyChanged -= MonitoredParmChanged;
                    p.PropertyChanged += MonitoredParmChanged;
                }
            }
            return p;
        }

        private void MonitoredParmChanged(object sender, PropertyChangedEventArgs e)
        {
            // Senders that are not a Parm are ignored; the Parm's Spn is cast back to SPN to find
            // the properties that watch it.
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
        /// Both bounds are inclusive: with a low of 0 and a high of 5, a value of 5 passes and 5.01
        /// throws an ArgumentException that names both limits.
        /// </summary>
        protected void CheckLimits(decimal value, decimal low, decimal high)
        {
            if (value < low || value > high)
                throw new ArgumentException(string.Format("Value must be between {0} and {1}.", low, high));
        }

        protected InputConfigurationMode GetAndMonitorInputConfigurationMode([CallerMemberName] string property = null)
        {
            var parm = GetAndMonitorParameter(SPN.InputConfigurationMode, property);
            // The parameter's DefaultValue holds the mode; with no project or no such parameter,
            // ZeroToFiveVolts is used.
            return parm != null ? (InputConfigurationMode)parm.DefaultValue : InputConfigurationMode.ZeroToFiveVolts;
        }

        #endregion
    }
}
