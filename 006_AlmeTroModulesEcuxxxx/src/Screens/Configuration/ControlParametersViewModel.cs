/*
 * Fills the control grid's list from the project's full Control list and keeps that list's order
 * in step with grid moves. UpdateGridViewControlParms filters by CAN bus and hidden flag into
 * Control_OC, and SwapControlParameters exchanges two parameters inside Control.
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
    public class ControlParametersViewModel : EcuxxxxConfigurationBaseViewModel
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

        
        public void UpdateGridViewControlParms(int CANBusSelectedIndex, bool IncludeHiddenODs)
        {
            if (ProjectData.Control_OC == null)
            {
                ProjectData.Control_OC = new ObservableCollection<Parm>();
            }
            // The existing collection is cleared and refilled rather than replaced, so the grid's
            // binding keeps its instance.
            ProjectData.Control_OC.Clear();
            foreach (var parm in ProjectData.Control)
            {
                // Hidden is lower-cased before comparing, and values other than true or false drop
                // the parameter.
                if ((parm.Hidden.ToLower() == "true" && IncludeHiddenODs) || parm.Hidden.ToLower() == "false")
                {
                    // Example: with CANBusSelectedIndex 0, a visible parm with BusId 0 is listed
                    // and one with BusId 2 gets Include "False". Listed parameters keep their
                    // Include value.
                    if (Convert.ToInt32(parm.BusId) == CANBusSelectedIndex)
                    {
                        ProjectData.Control_OC.Add(parm);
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

        public void SwapControlParameters(Parm parm1, Parm parm2)
        {
            // Indexes come from the full list, so filtered-out items keep their slots. For Control
            // [P, X, Q] shown as [P, Q], moving Q up swaps indexes 0 and 2, giving [Q, X, P].
            int index1 = ProjectData.Control.ToList().IndexOf(parm1);
            int index2 = ProjectData.Control.ToList().IndexOf(parm2);
            ProjectData.Control[index1] = parm2;
            ProjectData.Control[index2] = parm1;
        }
    }
}
