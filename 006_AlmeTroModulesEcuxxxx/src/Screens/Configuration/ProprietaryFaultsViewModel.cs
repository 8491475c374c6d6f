/*
 * Mirrors the project's ProprietaryFaults array in the ProprietaryFaults_OC collection that the
 * fault grid binds to. UpdateFaults rebuilds the collection from the array. AddFault, DeleteFault
 * and SaveFaults change the collection and then copy it back, so the array follows inserts and
 * deletes at once.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using AlmeTro.Infrastructure;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

    [Export]
    public class ProprietaryFaultsViewModel : EcuxxxxConfigurationBaseViewModel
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

        public void UpdateFaults()
        {
            if (ProjectData.ProprietaryFaults != null)
            {
                // Replacing the collection discards rows that were not copied back, and a null
                // array yields an empty list.
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>(ProjectData.ProprietaryFaults);
            }
            else
            {
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>();
            }

        }

        public void AddFault()
        {
            if (ProjectData.ProprietaryFaults_OC == null)
            {
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>();
            }

            // A new fault starts with an empty SPN and description, and the grid checks the range
            // only when the SPN cell is edited.
            ProjectData.ProprietaryFaults_OC.Add(new ProprietaryFault(){Spn = "", Description = ""});
            // ToArray builds a new array, so any later change to the collection's rows needs
            // another save to reach ProprietaryFaults.
            ProjectData.ProprietaryFaults = ProjectData.ProprietaryFaults_OC.ToArray();
        }

        public void DeleteFault(ProprietaryFault fault)
        {
            if (fault != null)
            {
                ProjectData.ProprietaryFaults_OC.Remove(fault);
            }
            // Runs even when no fault was passed, so the array always matches the collection
            // afterwards.
            SaveFaults();
        }

        public void SaveFaults()
        {
           if (ProjectData.ProprietaryFaults_OC == null)
            {
                ProjectData.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>();
            }

            ProjectData.ProprietaryFaults = ProjectData.ProprietaryFaults_OC.ToArray();

        }
    }
}
