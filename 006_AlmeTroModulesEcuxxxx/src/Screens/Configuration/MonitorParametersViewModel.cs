/*
 * Fills the monitor grid's list from the project's full Monitor list and keeps the full list's
 * order in step with moves made in the grid. UpdateGridViewMonitorParms filters by CAN bus and
 * hidden flag into Monitor_OC, and SwapMonitorParameters exchanges two parameters inside Monitor.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using AlmeTro.Infrastructure;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

    [Export]
    public class MonitorParametersViewModel : EcuxxxxConfigurationBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get
            {
                return _ModuleCommunication;
            }
            set
            {
                SetProperty(ref _ModuleCommunication, value);
            }
        }

        
        public void UpdateGridViewMonitorParms(int CANBusSelectedIndex, bool IncludeHiddenODs)
        {
            if (ProjectData.Monitor_OC == null)
            {
                ProjectData.Monitor_OC = new ObservableCollection<Parm>();
            }
            // The same collection is cleared and refilled, so the bound grid keeps one instance.
            ProjectData.Monitor_OC.Clear();
            foreach (var parm in ProjectData.Monitor)
            {
                // Hidden is compared case-insensitively, and any text other than true or false is
                // excluded.
                if ((parm.Hidden.ToLower() == "true" && IncludeHiddenODs) || parm.Hidden.ToLower() == "false")
                {
                    // Example: with CANBusSelectedIndex 1, a visible parm with BusId 1 is shown
                    // and one with BusId 0 gets Include "False". Shown parameters keep their
                    // Include value.
                    if (Convert.ToInt32(parm.BusId) == CANBusSelectedIndex)
                    {
                        ProjectData.Monitor_OC.Add(parm);
                    }
                    else
                    {
                        parm.Include = "False";
                    }
                }
                else
                {
                   parm.Include = "False";
                }
            }
        }

        public void SwapMonitorParameters(Parm parm1, Parm parm2)
        {
            // Positions come from the full list, so items between the two stay put. For Monitor
            // [A, H, B] shown as [A, B], moving B up swaps indexes 0 and 2, giving [B, H, A].
            int index1 = ProjectData.Monitor.ToList().IndexOf(parm1);
            int index2 = ProjectData.Monitor.ToList().IndexOf(parm2);
            ProjectData.Monitor[index1] = parm2;
            ProjectData.Monitor[index2] = parm1;
        }

    }
}
