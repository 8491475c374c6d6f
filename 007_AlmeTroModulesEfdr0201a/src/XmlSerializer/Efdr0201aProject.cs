/*
 * Holds one module configuration as an XML-serializable object and keeps a dirty flag in step with
 * edits. CreateNewProject fills it with defaults, DeserializeFromFile replaces its contents from a
 * file read through the base class's decryptor, and SerializeToFile writes it through the
 * encryptor under an Impulse root element. Both loaders detach the change handler, assign all
 * data, clear ProjectChanged and then reattach the handler to this object and to every Parm and
 * fault, so the loading itself does not mark the project changed. Later edits reach
 * OnProjectPropertyChanged and set the flag, and ProjectRefreshed tells listeners that new data
 * arrived.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Serialization;
using DmcLib.Logging;
using AlmeTro.Infrastructure.XmlSerializer;

namespace AlmeTro.Modules.Efdr0201a.XmlSerializer
{
    /// <summary>
    /// This class defines all the configurationData for the main project.  This
    /// object will be the only object and just create other objects. This object is the primary object
    /// </summary>
    [Serializable, Export]
    public class Efdr0201aProject : ProjectData
    {
        private string _Security;
        /// <summary>
        /// Each Parm in these arrays carries one of the SPN numbers; AddChangeListeners hooks the
        /// items for change tracking.
        /// </summary>
        private Parm[] _Monitor;
        private Parm[] _Control;
        private J1939Data _J1939Data;
        private ProprietaryFault[] _ProprietaryFaults;
        private string _ProjectFile;
        /// <summary>
        /// Starts as an empty delegate, so _ProjectRefreshed() can be called without a null check;
        /// removing every subscriber still leaves this empty lambda.
        /// </summary>
        private ProjectRefreshHandler _ProjectRefreshed = () => { };
        public string Security
        {
            get { return _Security; }
            set
            {
                SetProperty(ref _Security, value);
            }
        }

        /// <summary>
        /// Serialized as a Monitor element that contains Parm children.
        /// </summary>
        [XmlArrayItem("Parm"), XmlArray("Monitor")]
        public Parm[] Monitor
        {
            get { return _Monitor; }
            // This is a plain assignment, unlike the other setters, so replacing this array goes
            // through no SetProperty call.
            set { _Monitor = value; }
        }

        [XmlArrayItem("Parm"), XmlArray("Control")]
        public Parm[] Control
        {
            get { return _Control; }
            set
            {
                SetProperty(ref _Control, value);
            }
        }

        [XmlElement("J1939Data")]
        public J1939Data J1939Data
        {
            get { return _J1939Data; }
            set
            {
                SetProperty(ref _J1939Data, value);
            }
        }

        /// <summary>
        /// Each fault is written as an SPN child element inside ProprietaryFaults.
        /// </summary>
        [XmlArrayItem("SPN"), XmlArray("ProprietaryFaults")]
        public ProprietaryFault[] ProprietaryFaults
        {
            get { return _ProprietaryFaults; }
            set
            {
                SetProperty(ref _ProprietaryFaults, value);
            }
        }

        /// <summary>
        /// Not serialized; it is set from the path passed to load or save, and the dirty-flag
        /// handler ignores its changes.
        /// </summary>
        [XmlIgnore]
        public string ProjectFile
        {
            get { return _ProjectFile; }
            set
            {
                SetProperty(ref _ProjectFile, value);
            }
        }

        /// <summary>
        /// Used for punching the setting for the data save
        /// </summary>
        public event ProjectRefreshHandler ProjectRefreshed
        {
            // Custom accessors route subscriptions to the backing delegate, which runs after a
            // successful load and from ProjectRefresh.
            add { _ProjectRefreshed += value; }
            remove { _ProjectRefreshed -= value; }
        }

        /// <summary>
        /// Creates a new project
        /// </summary>
        public void CreateNewProject()
        {
            // Detached first so the assignments below do not set ProjectChanged, and so
            // AddChangeListeners at the end does not add this object's handler a second time.
            PropertyChanged -= OnProjectPropertyChanged;
            General = new GeneralInfo()
            {
                Info = new Info()
                {
                    ModuleType = "EFDR-0201A",
                    ProjectName = "New Project"
                }
            };

            Version = new VersionInfo()
            {
                Description = "3.0 adds Efdr-0201A, EFDR-0201A and EFDR-0101A system to file",
                Number = "3.0"
            };
            Security = string.Empty;
            Description = new Description()
            {
                File = string.Empty,
                Info = string.Empty
            };
            // Three monitored values: coil A and B feedback current, each 0–65535, and the flash
            // value, 0–255. Name is left null, so XmlSerializer writes no Name attribute.
            Monitor = new[]
            {
                new Parm() {DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = 520330},
                new Parm() {DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = 520331},
                new Parm() {DefaultValue = 0, HighLimit = 255, LowLimit = 0, DataType = 6, Spn = 520332}
            };

            // Default control parameters; the array is not in SPN order, because the 5205xx coil B
            // entries come before the 520420–520431 scale entries. For example, 520200 defaults to
            // 34 within 1–240, the same value as the SA set below.
            Control = new[]
            {
                new Parm() {DefaultValue = 34m, HighLimit = 240m, LowLimit = 1m, DataType = 5, Spn = 520200},
                new Parm() {DefaultValue = 3m, HighLimit = 3m, LowLimit = 2m, DataType = 5, Spn = 520201},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520210},
                new Parm() {DefaultValue = 1m, HighLimit = 12m, LowLimit = 1m, DataType = 5, Spn = 520300},
                new Parm() {DefaultValue = 0m, HighLimit = 1m, LowLimit = 0m, DataType = 5, Spn = 520301},
                new Parm() {DefaultValue = 61450m, HighLimit = 65535m, LowLimit = 61440m, DataType = 6, Spn = 520302},
                new Parm() {DefaultValue = 100m, HighLimit = 65535m, LowLimit = 10m, DataType = 6, Spn = 520303},
                new Parm() {DefaultValue = 20m, HighLimit = 400m, LowLimit = 40m, DataType = 5, Spn = 520304},
                new Parm() {DefaultValue = 20m, HighLimit = 400m, LowLimit = 40m, DataType = 5, Spn = 520305},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520306},
                new Parm() {DefaultValue = 10000m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520307},
                new Parm() {DefaultValue = 1m, HighLimit = 2m, LowLimit = 1m, DataType = 5, Spn = 520400},
                new Parm() {DefaultValue = 61440m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520401},
                new Parm() {DefaultValue = 1m, HighLimit = 48m, LowLimit = 1m, DataType = 5, Spn = 520402},
                new Parm() {DefaultValue = 10m, HighLimit = 16m, LowLimit = 1m, DataType = 5, Spn = 520403},
                new Parm() {DefaultValue = 1000m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520404},
                new Parm() {DefaultValue = 0m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520405},
                new Parm() {DefaultValue = 0m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520406},
                new Parm() {DefaultValue = 0m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520407},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520408},
                new Parm() {DefaultValue = 2000m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520409},
                new Parm() {DefaultValue = 4000m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520410},
                new Parm() {DefaultValue = 5000m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520411},
                new Parm() {DefaultValue = 8000m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520412},
                new Parm() {DefaultValue = 10000m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520413},
                new Parm() {DefaultValue = 1200m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520414},
                new Parm() {DefaultValue = 800m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520415},
                new Parm() {DefaultValue = 400m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520416},
                new Parm() {DefaultValue = 200m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520417},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520418},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520419},
                new Parm() {DefaultValue = 0m, HighLimit = 2, LowLimit = 0m, DataType = 5, Spn = 520500},
                new Parm() {DefaultValue = 61440m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520501},
                new Parm() {DefaultValue = 1m, HighLimit = 48m, LowLimit = 1m, DataType = 5, Spn = 520502},
                new Parm() {DefaultValue = 10m, HighLimit = 16m, LowLimit = 1m, DataType = 5, Spn = 520503},
                new Parm() {DefaultValue = 1000m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520504},
                new Parm() {DefaultValue = 0m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520505},
                new Parm() {DefaultValue = 0m, HighLimit = 2000m, LowLimit = 0m, DataType = 6, Spn = 520506},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520507},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520508},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520509},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520510},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520512},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520513},
                new Parm() {DefaultValue = 0m, HighLimit = 255m, LowLimit = 0m, DataType = 5, Spn = 520514},
                new Parm() {DefaultValue = 145m, HighLimit = 149m, LowLimit = 0m, DataType = 6, Spn = 520515},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520516},
                new Parm() {DefaultValue = 0m, HighLimit = 65535m, LowLimit = 0m, DataType = 6, Spn = 520517},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520420},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520421},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520422},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520423},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520424},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520425},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520426},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520427},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520428},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520429},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520430},
                new Parm() {DefaultValue = 0m, HighLimit = 10000m, LowLimit = 0m, DataType = 6, Spn = 520431}
            };
            // Source address 34 matches the default of control SPN 520200, and Baud is set to 250.
            J1939Data = new J1939Data()
            {
                J1939Info = new J1939Info()
                {
                    Baud = 250,
                    SA = 34
                }
            };
            // Cleared before the listeners return, so a freshly built project starts unchanged.
            // ProprietaryFaults is not assigned here and keeps whatever value it had, which is
            // null on a new instance.
            ProjectChanged = false;
            AddChangeListeners();
            Log.Trace("New project created");
        }

        /// <summary>
        /// This function takes a file and deserializes it into the object
        /// </summary>
        /// <param name="fileLocation">Encrypted file to use</param>
        public override void DeserializeFromFile(string fileLocation)
        {
            // Detached for the same reason as in CreateNewProject: the property copies below must
            // not mark the project changed.
            PropertyChanged -= OnProjectPropertyChanged;
            // GetDecryptorStream comes from ProjectData; the outer using disposes the decrypted
            // stream after the readers are done.
            using (var stream = GetDecryptorStream(fileLocation))
            {
                // DTD processing is prohibited and no resolver is set, so the reader neither
                // expands DTD content nor fetches external resources while parsing.
                using (var reader = new System.IO.StreamReader(stream))
                using (var xmlReader = System.Xml.XmlReader.Create(reader,
                    new System.Xml.XmlReaderSettings { DtdProcessing = System.Xml.DtdProcessing.Prohibit, XmlResolver = null }))
                {
                    // The root element must be named Impulse, matching what SerializeToFile
                    // writes; a file with any other root makes Deserialize throw
                    // InvalidOperationException.
                    var ser = new System.Xml.Serialization.XmlSerializer(typeof(Efdr0201aProject),
                        new XmlRootAttribute("Impulse"));
                    // Deserializes into a separate instance and then copies each serialized
                    // property onto this one, so existing references to this object and its event
                    // subscribers stay valid. ProjectFile is XmlIgnore and is not copied.
                    var returnObject = (Efdr0201aProject) ser.Deserialize(xmlReader);
                    Version = returnObject.Version;
                    Description = returnObject.Description;
                    General = returnObject.General;
                    Security = returnObject.Security;
                    Monitor = returnObject.Monitor;
                    Control = returnObject.Control;
                    J1939Data = returnObject.J1939Data;
                    ProprietaryFaults = returnObject.ProprietaryFaults;
                }
            }
            // Reached only when parsing succeeded; a throw above skips every step from here on.
            ProjectFile = fileLocation;
            ProjectChanged = false;
            AddChangeListeners();
            // Listeners hear of the new data only after the flag is cleared and change tracking is
            // back on.
            _ProjectRefreshed();
            // Reads General.Info.ProjectName, so this line needs both General and its Info to be
            // present in the loaded file.
            Log.Trace("Project {0} successfully deserialized from {1}", General.Info.ProjectName, ProjectFile);
        }

        /// <summary>
        /// This function serializes whatever is stored in the class and saves it to
        /// the file in the argument list.
        /// </summary>
        /// <param name="fileLocation">Encrypted file to use, file type determined in UI</param>
        public override void SerializeToFile(string fileLocation)
        {
            // Serializes this object itself, so every public serializable property is written, and
            // the change handler stays attached throughout.
            using (var stream = GetEncryptorStream(fileLocation))
            {
                // The writer is disposed first, flushing its buffered text into the encryptor
                // stream before the outer using disposes that stream.
                using (var writer = new System.IO.StreamWriter(stream))
                {
                    var ser = new System.Xml.Serialization.XmlSerializer(typeof(Efdr0201aProject),
                        new System.Xml.Serialization.XmlRootAttribute("Impulse"));
                    ser.Serialize(writer, this);
                }
            }
            // Assigning ProjectFile sets no dirty flag because the handler skips that name;
            // ProjectChanged is then cleared, since memory now matches the saved file.
            ProjectFile = fileLocation;
            ProjectChanged = false;
            Log.Trace("Project successfully saved to file");
        }

        /// <summary>
        /// Raises ProjectRefreshed on demand, with the same effect on listeners as the end of a
        /// load.
        /// </summary>
        public void ProjectRefresh()
        {
            _ProjectRefreshed();
        }

        /// <summary>
        /// Hooks this object and every item in Control, Monitor and ProprietaryFaults to
        /// OnProjectPropertyChanged, skipping null arrays; J1939Data and General are not walked.
        /// Items in an array assigned later are hooked only when this method runs again.
        /// </summary>
        private void AddChangeListeners()
        {
            PropertyChanged += OnProjectPropertyChanged;
            if (Control != null)
                foreach (var parm in Control)
                {
                    parm.PropertyChanged += OnProjectPropertyChanged;
                }
            if (Monitor != null)
                foreach (var parm in Monitor)
                {
                    parm.PropertyChanged += OnProjectPropertyChanged;
                }
            if (ProprietaryFaults != null)
                foreach (var fault in ProprietaryFaults)
                {
                    fault.PropertyChanged += OnProjectPropertyChanged;
                }
        }

        private void OnProjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Any property change marks the project changed except two: ProjectChanged, so its own
            // notification does not feed back, and ProjectFile, which load and save assign. For
            // example, editing a Parm's DefaultValue arrives with the name DefaultValue and sets
            // the flag.
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" &&
                propertyChangedEventArgs.PropertyName != "ProjectFile") ProjectChanged = true;
        }
    }
}
