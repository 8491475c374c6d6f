/*
 * Holds an EVDR-0201 project and reads and writes it as an encrypted XML file whose root element
 * is Impulse. The project holds the control and monitor parameter lists, the J1939 data, the
 * proprietary faults and a security string. Its content comes either from CreateNewProject, which
 * fills in default parameters, or from DeserializeFromFile, which copies a decrypted file into
 * this same instance. Both then clear ProjectChanged and attach OnProjectPropertyChanged to the
 * project, each parameter and each fault, so any later edit other than to ProjectChanged or
 * ProjectFile sets the flag again. SerializeToFile clears the flag after writing, and loading also
 * raises ProjectRefreshed.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using DmcLib.Logging;
using AlmeTro.Infrastructure.XmlSerializer;
using System.Security.Cryptography;
using AlmeTro.Modules.Evdr0201.Enums;
using AlmeTro.Modules.Evdr0201.Screens.Workspace;


namespace AlmeTro.Modules.Evdr0201.XmlSerializer
{
    /// <summary>
    /// The XML root name Impulse is supplied to each XmlSerializer built below, not declared on the
    /// class.
    /// </summary>
    [Serializable]
    [Export]
    public class Evdr0201Project : ProjectData
    {
        /// <summary>
        /// Backing fields for the properties below. All of them except _ProjectFile go into the XML
        /// file.
        /// </summary>
        private string _Security;
        private Parm[] _Monitor;
        private Parm[] _Control;
        private J1939Data _J1939Data;
        private ProprietaryFault[] _ProprietaryFaults;
        private string _ProjectFile;
        
        public string Security
        {
            get { return this._Security; }
            set { this.SetProperty(ref this._Security, value, "Security"); }
        }
        /// <summary>
        /// Written as a Monitor element holding one Parm element per entry. The setter assigns the
        /// field directly without SetProperty, so replacing the array raises no PropertyChanged
        /// from this property.
        /// </summary>
        [XmlArray("Monitor")]
        [XmlArrayItem("Parm")]
        public Parm[] Monitor
        {
            get { return this._Monitor; }
            set { this._Monitor = value; }
        }
        /// <summary>
        /// Uses the same element layout as Monitor. Replacing the array notifies through
        /// SetProperty, but the new items are not watched for edits until AddChangeListeners runs
        /// again.
        /// </summary>
        [XmlArray("Control")]
        [XmlArrayItem("Parm")]
        public Parm[] Control
        {
            get { return this._Control; }
            set { this.SetProperty(ref this._Control, value, "Control"); }
        }
        [XmlElement("J1939Data")]
        public J1939Data J1939Data
        {
            get { return this._J1939Data; }
            set { this.SetProperty(ref this._J1939Data, value, "J1939Data"); }
        }
        /// <summary>
        /// Each fault is written as an SPN element inside a ProprietaryFaults element.
        /// </summary>
        [XmlArray("ProprietaryFaults")]
        [XmlArrayItem("SPN")]
        public ProprietaryFault[] ProprietaryFaults
        {
            get { return this._ProprietaryFaults; }
            set { this.SetProperty(ref this._ProprietaryFaults, value, "ProprietaryFaults"); }
        }
        /// <summary>
        /// Not saved in the file. It is set after a load or save completes, and the change tracking
        /// below ignores it.
        /// </summary>
        [XmlIgnore]
        public string ProjectFile
        {
            get { return this._ProjectFile; }
            set { this.SetProperty(ref this._ProjectFile, value, "ProjectFile");}
        }
        /// <summary>
        /// Fills this instance with a blank project: general info naming the module type, version
        /// 3.0, empty security and description, the default control parameters and J1939 data. The
        /// change flag is then cleared and the listeners attached, so the new project starts out
        /// unmodified.
        /// </summary>
        public void CreateNewProject()
        {
            this.General = new GeneralInfo()
                {
                    Info = new Info()
                        {
                            ModuleType = "EVDR-0201",
                            ProjectName = "New Project"
                        }
                };
            this.Version = new VersionInfo()
                {
                    Description = "3.0 adds EVDR-0201A and EVDR-0101A system to file",
                    Number = "3.0"
                };
            this.Security = String.Empty;
            this.Description = new Description()
                {
                    File = String.Empty,
                    Info = String.Empty
                };
            // Frequency and A current defaults are written as a value divided by 10 because they
            // are stored in tenths. For example, 200/10 stores 20, which OutputSettingsViewModel
            // shows as 200 after multiplying by 10. The limits are divided the same way.
            this.Control = new Parm[]
                {
                    new Parm() { DefaultValue = 34, HighLimit = 240, LowLimit = 1, DataType = 5, Spn = (uint)SPN.J1939Address}, //250
                    new Parm() { DefaultValue = 3, HighLimit = 3, LowLimit = 2, DataType = 5, Spn = (uint)SPN.BaudRate }, //253

                    new Parm() { DefaultValue = 1, HighLimit = 12, LowLimit = 1, DataType = 5, Spn = (uint)SPN.InputConfigurationMode }, //256
                    new Parm() { DefaultValue = 0, HighLimit = 1, LowLimit = 0, DataType = 5, Spn = (uint)SPN.TxExternalInputEnable }, //257
                    new Parm() { DefaultValue = 61450, HighLimit = 65535, LowLimit = 61440, DataType = 6, Spn = (uint)SPN.TxExternalInputPGN }, //258
                    new Parm() { DefaultValue = 1, HighLimit = 48, LowLimit = 1, DataType = 6, Spn = (uint)SPN.TxExternalInputStartBit }, //259
                    new Parm() { DefaultValue = 100, HighLimit = 65535, LowLimit = 10, DataType = 6, Spn = (uint)SPN.TxExternalInputTransmissionRate }, //261

                    new Parm() { DefaultValue = 200/10, HighLimit = 4000/10, LowLimit = 400/10, DataType = 5, Spn = (uint)SPN.AOutputFrequency }, //278
                    new Parm() { DefaultValue = 200/10, HighLimit = 4000/10, LowLimit = 400/10, DataType = 5, Spn = (uint)SPN.BOutputFrequency }, //296
                    new Parm() { DefaultValue = 100, HighLimit = 2000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.AOutputDither }, //277
                    new Parm() { DefaultValue = 100, HighLimit = 2000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BOutputDither }, //295

                    new Parm() { DefaultValue = 0, HighLimit = 10000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.InputErrorMin }, //298
                    new Parm() { DefaultValue = 10000, HighLimit = 10000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.InputErrorMax }, //299

                    new Parm() { DefaultValue = 1, HighLimit = 2, LowLimit = 0, DataType = 5, Spn = (uint)SPN.AInputMode }, //262
                    new Parm() { DefaultValue = 61440, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.APGN }, //263
                    new Parm() { DefaultValue = 1, HighLimit = 48, LowLimit = 1, DataType = 5, Spn = (uint)SPN.AStartBit }, //264
                    new Parm() { DefaultValue = 1000, HighLimit = 65535, LowLimit = 10, DataType = 6, Spn = (uint)SPN.ATimeout }, //266
                    
                    new Parm() { DefaultValue = 5500, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ASignalMin }, //267
                    new Parm() { DefaultValue = 5500, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ASignalStart }, //269
                    new Parm() { DefaultValue = 5500, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ASignalBreakpoint1 }, //270
                    new Parm() { DefaultValue = 8000, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ASignalEnd }, //271
                    new Parm() { DefaultValue = 9500, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ASignalMax }, //268
                    
                    new Parm() { DefaultValue = 2000/10, HighLimit = 20000/10, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ACurrentStart }, //272
                    new Parm() { DefaultValue = 2000/10, HighLimit = 20000/10, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ACurrentBreakpoint1 }, //273
                    new Parm() { DefaultValue = 12000/10, HighLimit = 20000/10, LowLimit = 0, DataType = 6, Spn = (uint)SPN.ACurrentEnd }, //274
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.AInputRampUp }, //275
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.AInputRampDown }, //276
                    
                    new Parm() { DefaultValue = 0, HighLimit = 2, LowLimit = 0, DataType = 5, Spn = (uint)SPN.BInputMode }, //280
                    new Parm() { DefaultValue = 61440, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BPGN }, //281
                    new Parm() { DefaultValue = 1, HighLimit = 48, LowLimit = 1, DataType = 5, Spn = (uint)SPN.BStartBit }, //282
                    new Parm() { DefaultValue = 1000, HighLimit = 65535, LowLimit = 10, DataType = 6, Spn = (uint)SPN.BTimeout }, //284
                    
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BSignalMin }, //285
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BSignalStart }, //287
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BSignalBreakpoint1 }, //288
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BSignalEnd }, //289
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BSignalMax }, //286
                    
                    new Parm() { DefaultValue = 0, HighLimit = 2000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BCurrentStart }, //290
                    new Parm() { DefaultValue = 0, HighLimit = 2000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BCurrentBreakpoint1 }, //291
                    new Parm() { DefaultValue = 0, HighLimit = 2000, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BCurrentEnd }, //292
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BInputRampUp }, //293
                    new Parm() { DefaultValue = 0, HighLimit = 65535, LowLimit = 0, DataType = 6, Spn = (uint)SPN.BInputRampDown } //294
                };
            // SA is set to 34, the same value as the J1939Address control default above.
            this.J1939Data = new J1939Data()
                {
                    J1939Info = new J1939Info()
                        {
                            Baud = 250,
                            SA = 34
                        }
                };
            // Cleared after every default is assigned. Listeners are attached only afterwards, so
            // building the defaults does not count as an edit.
            this.ProjectChanged = false;
            this.AddChangeListeners();
            Log.Trace("New project created");
        }
        /// <summary>
        /// Loads an encrypted project file into this instance rather than returning a new object,
        /// so anything holding a reference to this project sees the loaded data.
        /// </summary>
        public override void DeserializeFromFile(String fileLocation)
        {
            // Detaching first keeps the property assignments below from marking the project as
            // changed through this object's own PropertyChanged.
            this.PropertyChanged -= this.OnProjectPropertyChanged;
            using (CryptoStream stream = GetDecryptorStream(fileLocation))
            using (StreamReader reader = new StreamReader(stream))
            {
                // The root name must match the one used in SerializeToFile, or a saved file will
                // not load back.
                var serializer = new global::System.Xml.Serialization.XmlSerializer(typeof(Evdr0201Project), new XmlRootAttribute("Impulse"));
                var result = serializer.Deserialize(reader) as Evdr0201Project;
                // Copies each serialized section from the temporary result into this object.
                // ProjectFile is not copied because it is never stored in the file.
                this.Version = result.Version;
                this.Description = result.Description;
                this.General = result.General;
                this.Security = result.Security;
                this.Monitor = result.Monitor;
                this.Control = result.Control;
                this.J1939Data = result.J1939Data;
                this.ProprietaryFaults = result.ProprietaryFaults;
            }
            this.ProjectFile = fileLocation;
            // Cleared after ProjectFile is set. Listeners are then attached to the newly loaded
            // parameter and fault objects, and ProjectRefreshed is raised once everything is in
            // place so that subscribers read complete data.
            this.ProjectChanged = false;
            this.AddChangeListeners();
            this.ProjectRefresh();
            Log.Trace("Project {0} successfully deserialized from {1}", this.General.Info.ProjectName, this.ProjectFile);
        }
        /// <summary>
        /// Writes this project through the encryptor stream as XML rooted at Impulse. Disposing the
        /// writer and stream at the end of the using block completes the file before the path is
        /// recorded and the change flag is cleared.
        /// </summary>
        public override void SerializeToFile(String fileLocation)
        {
            using (CryptoStream stream = GetEncryptorStream(fileLocation))
            using (StreamWriter writer = new StreamWriter(stream))
            {
                var serializer = new global::System.Xml.Serialization.XmlSerializer(typeof(Evdr0201Project), new XmlRootAttribute("Impulse"));
                serializer.Serialize(writer, this);
            }
            // Setting ProjectFile raises PropertyChanged, but OnProjectPropertyChanged ignores
            // that name, so it does not set the flag that the next line clears.
            this.ProjectFile = fileLocation;
            this.ProjectChanged = false;
            Log.Trace("Project successfully saved to file");
        }

        /// <summary>
        /// Starting with an empty handler lets ProjectRefresh raise the event with no null check,
        /// even when nothing has subscribed.
        /// </summary>
        public event ProjectRefreshHandler ProjectRefreshed = () => { };
        public void ProjectRefresh()
        {
            this.ProjectRefreshed(); //raise event
        }
        /// <summary>
        /// Subscribes the change handler to this object and to every element of Control, Monitor
        /// and ProprietaryFaults, skipping any array that is null. Each call adds another
        /// subscription, and a repeated one only sets the same flag again.
        /// </summary>
        private void AddChangeListeners()
        {
            this.PropertyChanged += this.OnProjectPropertyChanged;

            if (this.Control != null)
                foreach (var item in this.Control)
                    item.PropertyChanged += this.OnProjectPropertyChanged;
            if (this.Monitor != null)
                foreach (var item in this.Monitor)
                    item.PropertyChanged += this.OnProjectPropertyChanged;
            if (this.ProprietaryFaults != null)
                foreach (var pf in this.ProprietaryFaults)
                    pf.PropertyChanged += this.OnProjectPropertyChanged;
        }
        /// <summary>
        /// Marks the project as modified for any property change from the project or its watched
        /// items. ProjectChanged is excluded so that writing the flag cannot set it back to true
        /// through this handler. ProjectFile is excluded so that recording a load or save path does
        /// not count as an edit.
        /// </summary>
        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" &&
                propertyChangedEventArgs.PropertyName != "ProjectFile")
                this.ProjectChanged = true;
        }
    }
}
