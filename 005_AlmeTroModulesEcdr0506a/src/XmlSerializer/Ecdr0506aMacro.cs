/*
 * Holds a macro project made of Control parameters and custom text entries, and loads and saves it
 * as XML with an Impulse root through the base class's decrypting and encrypting streams.
 * CreateNewMacro resets the general info, description and both lists to empty defaults, and
 * DeserializeFromFile builds on that reset before copying in the loaded data. Change notifications
 * from the macro itself and from each hooked Parm and CusTxt item go to one handler that sets
 * ProjectChanged. ProjectRefreshed tells listeners that the content was replaced.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using DmcLib.Events;
using DmcLib.Logging;
using AlmeTro.Infrastructure.XmlSerializer;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Practices.ServiceLocation;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    [Serializable]
    [Export]
    public class Ecdr0506aMacro : ProjectData
    {
        #region Control

        /// <summary>
        /// Backing list for Control; it stays null until CreateNewMacro or a setter assigns it,
        /// which is why AddChangeListeners checks for null.
        /// </summary>
        private ObservableCollection<Parm> _Control;

        [XmlArray("Control")]
        [XmlArrayItem("Parm")]
        public ObservableCollection<Parm> Control
        {
            get { return _Control; }
            set { SetProperty(ref _Control, value); }
        }
        #endregion

        #region CustomTxt

        private ObservableCollection<CusTxt> _CustomTxt;

        [XmlArray("CustomTxt")]
        [XmlArrayItem("CusTxt")]
        public ObservableCollection<CusTxt> CustomTxt
        {
            get { return _CustomTxt; }
            set { SetProperty(ref _CustomTxt, value); }
        }
        #endregion

        #region ProjectFile

        private string _ProjectFile;

        /// <summary>
        /// Kept out of the XML, so the file path is never written into the saved file.
        /// </summary>
        [XmlIgnore]
        public string ProjectFile
        {
            get { return _ProjectFile; }
            set { SetProperty(ref _ProjectFile, value); }
        }
        #endregion

        /// <summary>
        /// Starts with an empty delegate so raising it needs no null check when nobody has
        /// subscribed.
        /// </summary>
        public event ProjectRefreshHandler ProjectRefreshed = delegate { };

        public void CreateNewMacro()
        {
          
            General = new GeneralInfo
            {
                Info = new Info
                {
                    ModuleType = "ECDR-0506A-001",
                    ProjectName = "New Macro",
                }
            };
            Description = new Description
            {
                File = string.Empty,
                Info = string.Empty,
            };

            // Fresh empty lists: items added later get no change handler until AddChangeListeners
            // runs again.
            Control = new ObservableCollection<Parm>();
            CustomTxt = new ObservableCollection<CusTxt>();           
            
            AddChangeListeners();

            Log.Trace("New Macro created");
        }

        public override void DeserializeFromFile(string fileLocation)
        {
            // Detach first, because CreateNewMacro reattaches the handler and the loaded values
            // below are assigned while it is attached; ProjectChanged is reset after the load for
            // the same reason.
            PropertyChanged -= OnProjectPropertyChanged;
            
            CreateNewMacro();
       
            using (var reader = new StreamReader(GetDecryptorStream(fileLocation)))
            {
                // Reads the file as Ecdr0506aProject rather than as this type, with the same
                // Impulse root that SerializeToFile writes; only Version, Description, General,
                // Control and CustomTxt are taken from it.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Ecdr0506aProject),new XmlRootAttribute("Impulse"));
                var data = serializer.Deserialize(reader) as Ecdr0506aProject;

                Version = data.Version;
                Description = data.Description;
                General = data.General;
                // A missing list element in the file leaves the list empty rather than null.
                if (data.Control != null)
                {
                    foreach (var parm in data.Control)
                    {
                        Control.Add(parm);
                    }
                }
                if (data.CustomTxt != null)
                {
                    foreach (var cust in data.CustomTxt)
                    {
                        CustomTxt.Add(cust);
                    }
                }               
            }

            ProjectFile = fileLocation;
            // Clears any change flag raised while the loaded values were assigned, so a freshly
            // opened file counts as unchanged.
            ProjectChanged = false;
            // This second call is the one that hooks the loaded Parm and CusTxt items, since the
            // lists were still empty when CreateNewMacro attached handlers.
            AddChangeListeners();

            ProjectRefreshed(null, null);
            Log.Trace("Project {0} successfully deserialized from {1}", General.Info.ProjectName, ProjectFile);

        }

        public override void SerializeToFile(string fileLocation)
        {
            using (var writer = new StreamWriter(GetEncryptorStream(fileLocation)))
            {
                // Writes this object under the Impulse root; ProjectFile is skipped because of
                // XmlIgnore.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Ecdr0506aMacro), new XmlRootAttribute("Impulse"));
                serializer.Serialize(writer, this);
            }
            Log.Trace("Project successfully saved to file");
        }

        public void ProjectRefresh()
        {
            ProjectRefreshed(null, null);
        }

        private void AddChangeListeners()
        {
            PropertyChanged += OnProjectPropertyChanged;

            if (Control != null)
            {
                foreach (var  parm in Control)
                {
                    if( parm != null )
                    parm.PropertyChanged += OnProjectPropertyChanged;
                }
            }

            if (CustomTxt != null)
            {
                foreach (var custtxt in CustomTxt)
                {
                    if (custtxt != null)
                        custtxt.PropertyChanged += OnProjectPropertyChanged;
                }
            }
        }

        private void OnProjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Every change except to ProjectChanged itself or to the file path marks the project
            // as edited; for example, a PropertyChanged from a hooked Parm in Control sets
            // ProjectChanged to true, while assigning ProjectFile after a load does not.
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" && propertyChangedEventArgs.PropertyName != "ProjectFile")
                ProjectChanged = true;

        }




    }
}
