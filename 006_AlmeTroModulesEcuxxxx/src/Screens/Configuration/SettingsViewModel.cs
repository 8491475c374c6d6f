/*
 * Binds the ECU's communication settings to the configuration screen: the active CAN bus, whether
 * hidden ODs are listed, and the node ID, baud rate and J1939 source address, all read and written
 * directly in ProjectData. Changing the bus or the hidden flag passes the new values to the
 * imported monitor and control parameter view models through UpdateGridViewMonitorParms and
 * UpdateGridViewControlParms. Node ID and baud rate are looked up by the bus index, so both are
 * re-announced after a bus change.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecuxxxx.Resources.Strings;
using AlmeTro.Modules.Ecuxxxx.XmlSerializer;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    [Export]
    public class SettingsViewModel : EcuxxxxConfigurationBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        private MonitorParametersViewModel _MonitorParametersView;
        [Import]
        public MonitorParametersViewModel MonitorParametersView
        {
            get { return _MonitorParametersView; }
            set { SetProperty(ref _MonitorParametersView, value); }
        }

        private ControlParametersViewModel _ControlParametersView;
        [Import]
        public ControlParametersViewModel ControlParametersView
        {
            get { return _ControlParametersView; }
            set { SetProperty(ref _ControlParametersView, value); }
        }

        /// <summary>
        /// Fixed list of two display names; the index selected from it is stored as BusId.
        /// </summary>
        List<string> _CANBusSelect = new List<string>() { "CAN Bus 1", "CAN Bus 2" };
        public List<string> CANBusSelect
        {
            get { return _CANBusSelect; }
        }
        public int CANBusSelectedIndex
        {
            // Returns the stored BusId, or 0 while ProjectData is null.
            get
            {
                if (ProjectData != null)
                    return ProjectData.General.Info.BusId;
                else
                    return 0;
            }
            set
            {
                // The bus choice is stored only when the project holds more than one CANOpenData
                // entry. With a single entry the assignment is ignored, and node ID and baud rate
                // keep using entry 0.
                if (ProjectData.CANOpenData.Length > 1)
                {
                    ProjectData.General.Info.BusId = value;
                    // The updates run after BusId is written, because both calls read the new
                    // index back through this property's getter.
                    MonitorParametersView.UpdateGridViewMonitorParms(CANBusSelectedIndex, IncludeHiddenODs);
                    ControlParametersView.UpdateGridViewControlParms(CANBusSelectedIndex, IncludeHiddenODs);
                    // CANNodeID and BaudRate index CANOpenData by the bus, so bound views must
                    // read them again.
                    FirePropertyChanged("CANNodeID");
                    FirePropertyChanged("BaudRate");
                }
            }
        }
        public bool IncludeHiddenODs
        {
            get
            {
                if (ProjectData != null)
                {
                    // Stored as the text "true" or "false"; any other value, including null, reads
                    // as false.
                    return "true" == ProjectData.General.Info.Hidden;
                }
                return false;
            }
            set
            {
                if (value)
                {
                    ProjectData.General.Info.Hidden = "true";
                }
                else
                {
                    ProjectData.General.Info.Hidden = "false";
                }
                // Both parameter views are updated with the flag just written, read back through
                // the getter.
                MonitorParametersView.UpdateGridViewMonitorParms(CANBusSelectedIndex, IncludeHiddenODs);
                ControlParametersView.UpdateGridViewControlParms(CANBusSelectedIndex, IncludeHiddenODs);
            }
        }
        public int CANNodeID
        {
            get
            {
                if (ProjectData != null && ProjectData.CANOpenData != null)
                {
                    // Example: with two CANOpenData entries and BusId 1 this returns
                    // CANOpenData[1].NodeId; with one entry it returns entry 0, whatever BusId
                    // holds.
                    if (ProjectData.CANOpenData.Length > 1)
                        return ProjectData.CANOpenData[CANBusSelectedIndex].NodeId;
                    else
                        return ProjectData.CANOpenData[0].NodeId;
                }
                return 0;
            }
            set
            {
                if (ProjectData != null && ProjectData.CANOpenData != null)
                {
                    if (ProjectData.CANOpenData.Length > 1 )
                    {
                        ProjectData.CANOpenData[CANBusSelectedIndex].NodeId = value;
                    }
                    else
                        ProjectData.CANOpenData[0].NodeId = value;
                }
            }
        }
        public int J1939Address
        {
            get
            {
                if (ProjectData != null && ProjectData.J1939Data != null)
                {
                    // The address is the SA field of J1939Info; 0 is returned when there is no
                    // J1939 data.
                    return ProjectData.J1939Data.J1939Info.SA;
                }
                return 0;
            }
            set
            {
                if (ProjectData != null && ProjectData.J1939Data != null)
                {
                    ProjectData.J1939Data.J1939Info.SA = value;
                }
            }
        }
        public int BaudRate
        {
            get
            {
                if (ProjectData != null && ProjectData.CANOpenData != null)
                {
                    // Same bus selection as CANNodeID: the indexed entry when there are several
                    // buses, entry 0 otherwise.
                    if (ProjectData.CANOpenData.Length > 1)
                        return ProjectData.CANOpenData[CANBusSelectedIndex].Baud;
                    else
                        return ProjectData.CANOpenData[0].Baud;
                }
                return 0;
            }
            set
            {
                if (ProjectData != null && ProjectData.CANOpenData != null)
                {
                    if (ProjectData.CANOpenData.Length > 1)
                    {
                        ProjectData.CANOpenData[CANBusSelectedIndex].Baud = value;
                    }
                    else
                        ProjectData.CANOpenData[0].Baud = value;

                }
            }
        }
    }
}
