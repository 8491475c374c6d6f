/*
 * Keeps the proprietary faults on the shared ProjectData in two forms: the ProprietaryFaults array
 * and the ProprietaryFaults_OC observable collection that the screen edits. UpdateFaults rebuilds
 * the collection from the array. AddFault, DeleteFault and SaveFaults change the collection and
 * then overwrite the array with a ToArray snapshot of it. If AddFault runs while the collection is
 * still null, the array is replaced by a one-entry array, so UpdateFaults is expected to run
 * first.
 */
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.XmlSerializer;
using Telerik.Windows.Controls;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.ComponentModel.Composition;

namespace AlmeTro.Modules.Ecdr0506a.Screens.Workspace
{
    [Export()]
    public class ProprietaryFaultsViewModel:Ecdr0506aWorkspaceBaseViewModel
    {
        private IModuleCommunicationInfo _ModuleCommunication;
        [Import]
        public IModuleCommunicationInfo ModuleCommunication
        {
            get { return _ModuleCommunication; }
            set { SetProperty(ref _ModuleCommunication, value); }
        }

        public void UpdateFaults()
        {
            if (ProjectData.ProprietaryFaults != null) {
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>(ProjectData.ProprietaryFaults);
            } else {
                // A null array becomes an empty collection rather than leaving it null.
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>();
            }
        }

        public void AddFault()
        {
            if (ProjectData.ProprietaryFaults_OC == null)
            {
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>();
            }
            // The new entry starts with code 0 and an empty description for the user to fill in.
            ProjectData.ProprietaryFaults_OC.Add(new ProprietaryFault() { Code = 0, Description = "" });
            // The array is replaced at once so both forms hold the same entries after an insert.
            ProjectData.ProprietaryFaults = ProjectData.ProprietaryFaults_OC.ToArray();
        }

        public void DeleteFault(ProprietaryFault fault)
        {
            if (fault != null)
            {
                ProjectData.ProprietaryFaults_OC.Remove(fault);
            }
            // The save runs even when nothing was removed.
            SaveFaults();
        }

        public void SaveFaults()
        {
            if (ProjectData.ProprietaryFaults_OC == null)
            {
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>();
            }
            // The array is a snapshot, so later edits to the collection reach it only on the next
            // save.
            ProjectData.ProprietaryFaults = ProjectData.ProprietaryFaults_OC.ToArray();
        }

    }
}
