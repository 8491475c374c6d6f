/*
 * Keeps the project's security entries in two forms: the Security array stored with the project
 * and the Security_OC collection the grid edits. UpdateEntrys loads the collection from the array,
 * and AddEntry and DeleteEntry change the collection. SaveEntries copies the collection back, so
 * edits reach the array only when it runs.
 */
namespace AlmeTro.Modules.Ecuxxxx.Screens.Configuration
{
    using System.Collections.ObjectModel;
    using System.ComponentModel.Composition;
    using System.Linq;
    using AlmeTro.Infrastructure;
    using AlmeTro.Modules.Ecuxxxx.XmlSerializer;

    [Export]
    public class SecurityViewModel : EcuxxxxConfigurationBaseViewModel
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

        public void UpdateEntrys()
        {
            if (ProjectData.Security != null)
            {
                // A new collection replaces the old one, which drops rows added since the last
                // SaveEntries; a null array gives an empty grid.
                ProjectData.Security_OC = new ObservableCollection<Entry>(ProjectData.Security);
            }
            else
            {
                ProjectData.Security_OC = new ObservableCollection<Entry>();
            }

        }

        public void AddEntry()
        {
            if (ProjectData.Security_OC == null)
            {
                ProjectData.Security_OC = new ObservableCollection<Entry>();
            }

            // New rows start with an empty user and password and level C, and the array is left
            // unchanged until SaveEntries.
            ProjectData.Security_OC.Add(new Entry(){User = "", Password = "", Level = "C"});
        }

        public void DeleteEntry(Entry entry)
        {
            if (entry != null)
            {
                ProjectData.Security_OC.Remove(entry);
            }
            // Saves even when no entry was passed, so the array matches the grid afterwards.
            SaveEntries();
        }

        public void SaveEntries()
        {
           if (ProjectData.Security_OC == null)
            {
                ProjectData.Security_OC = new ObservableCollection<Entry>();
            }

            ProjectData.Security = ProjectData.Security_OC.ToArray();

        }

    }
}
