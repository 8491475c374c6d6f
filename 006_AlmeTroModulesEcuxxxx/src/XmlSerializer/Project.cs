/*
 * Keeps one project as serialized members (Security, Monitor, Control, CANOpenData, J1939Data,
 * ProprietaryFaults), written by XmlSerializer under an "Impulse" root, plus ObservableCollection
 * views rebuilt from them. CreateNewProject, DeserializeFromFile, OpenIcfFile and ReadModToProject
 * fill it; the two file loaders first unhook the change handler so that copying data in does not
 * count as an edit. Each successful load ends by clearing ProjectChanged, hooking the project and
 * its items through AddChangeListeners, and raising ProjectRefreshed. After that, any property
 * change other than ProjectChanged or ProjectFile sets ProjectChanged, which SerializeToFile
 * clears after writing.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml;
    using System.Xml.Serialization;
    using DmcLib.Logging;
    using AlmeTro.Infrastructure.XmlSerializer;
    using AlmeTro.Modules.Ecuxxxx.Screens.Configuration;

    [Serializable]
    [Export]
    public class Project : ProjectData
    {
        #region Supporting Data

        /// <summary>
        /// Backing fields for the views. They are not marked XmlIgnore, so SerializeToFile nulls
        /// them before writing to keep them out of the XML.
        /// </summary>
        private ObservableCollection<Parm> _Monitor_OC;
        private ObservableCollection<Parm> _Control_OC;
        private ObservableCollection<ProprietaryFault> _ProprietaryFaults_OC;
        private ObservableCollection<Entry> _Security_OC;

        #endregion

        #region Properties

        #region Transient Properties

        /// <summary>
        /// Only Monitor entries whose Include is "True". It is a separate collection built from a
        /// copy, so adding to or removing from it does not change the Monitor array, and Include
        /// edits show here only after the next load or save rebuilds it.
        /// </summary>
        public ObservableCollection<Parm> Monitor_OC
        {
            get { return this._Monitor_OC; }
            set
            {
                this.SetProperty(ref this._Monitor_OC, value, "Monitor_OC");
            }
        }

        public ObservableCollection<Parm> Control_OC
        {
            get { return this._Control_OC; }
            set
            {
                this.SetProperty(ref this._Control_OC, value, "Control_OC");
            }
        }

        /// <summary>
        /// Holds every fault, unfiltered; it is built from ProprietaryFaults, or left empty when
        /// that array is null.
        /// </summary>
        public ObservableCollection<ProprietaryFault> ProprietaryFaults_OC
        {
            get { return this._ProprietaryFaults_OC; }
            set
            {
                this.SetProperty(ref this._ProprietaryFaults_OC, value, "ProprietaryFaults_OC");
            }
        }

        /// <summary>
        /// Holds every Entry of Security, unfiltered, or none when Security is null.
        /// </summary>
        public ObservableCollection<Entry> Security_OC
        {
            get { return this._Security_OC; }
            set
            {
                this.SetProperty(ref this._Security_OC, value, "Security_OC");
            }
        }

        #endregion

        #region Serialized Properties

        /// <summary>
        /// Written as a Security element with one Entry child per item; a non-empty array makes
        /// OpenIcfFile ask for credentials before loading.
        /// </summary>
        private Entry[] _Security;
        [XmlArray("Security")]
        [XmlArrayItem("Entry")]
        public Entry[] Security
        {
            get { return this._Security; }
            set
            {
                this.SetProperty(ref this._Security, value, "Security");
            }
        }

        /// <summary>
        /// Full list of Monitor parameters, included or not; Monitor_OC is derived from it.
        /// </summary>
        private Parm[] _Monitor;
        [XmlArray("Monitor")]
        [XmlArrayItem("Parm")]
        public Parm[] Monitor
        {
            get { return this._Monitor; }
            set
            {
                this.SetProperty(ref this._Monitor, value, "Monitor");
            }
        }

        /// <summary>
        /// Holds the Parm entries whose use value exceeded 1 when ReadModToProject built them.
        /// </summary>
        private Parm[] _Control;
        [XmlArray("Control")]
        [XmlArrayItem("Parm")]
        public Parm[] Control
        {
            get { return this._Control; }
            set
            {
                this.SetProperty(ref this._Control, value, "Control");
            }
        }

        /// <summary>
        /// ReadModToProject sizes this array to the number of Module/CANopen nodes, so it can be
        /// empty.
        /// </summary>
        private CANopen[] _CANOpenData;
        [XmlArrayItem("CANopen")]
        [XmlArray("CANOpenData")]
        public CANopen[] CANOpenData
        {
            get { return this._CANOpenData; }
            set
            {
                this.SetProperty(ref this._CANOpenData, value, "CANOpenData");
            }
        }

        /// <summary>
        /// A single element rather than an array, holding one J1939Info.
        /// </summary>
        private J1939Data _J1939Data;
        [XmlElement("J1939Data")]
        public J1939Data J1939Data
        {
            get { return this._J1939Data; }
            set
            {
                this.SetProperty(ref this._J1939Data, value, "J1939Data");
            }
        }

        private ProprietaryFault[] _ProprietaryFaults;
        [XmlArrayItem("Fault")]
        [XmlArray("ProprietaryFaults")]
        public ProprietaryFault[] ProprietaryFaults
        {
            get { return this._ProprietaryFaults; }
            set
            {
                this.SetProperty(ref this._ProprietaryFaults, value, "ProprietaryFaults");
            }
        }

        /// <summary>
        /// Not written to the file. It is set to the path after each load or save and is excluded
        /// from change tracking, so setting it does not mark the project changed.
        /// </summary>
        private string _ProjectFile;
        [XmlIgnore]
        public string ProjectFile
        {
            get { return this._ProjectFile; }
            set
            {
                this.SetProperty(ref this._ProjectFile, value, "ProjectFile");
            }
        }
        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Parameterless, so that XmlSerializer can create instances; content comes from
        /// CreateNewProject or one of the load methods.
        /// </summary>
        public Project()
        {
        }

        #endregion

        #region Changed Events

        /// <summary>
        /// Starts with a no-op handler, so raising it needs no null check even when nothing is
        /// subscribed. It is raised with null event args after each file load and by
        /// ProjectRefresh.
        /// </summary>
        public event ProjectRefreshHandler ProjectRefreshed = (sender, e) => { };

        #endregion

        #region Methods

        /// <summary>
        /// Resets the project to defaults. Arrays are set to empty rather than null, so later calls
        /// such as SerializeToFile's Monitor.ToArray() get a real array.
        /// </summary>
        public void CreateNewProject()
        {
            // General.Info is created here, and ReadModToProject later writes into it.
            this.General = new GeneralInfo { Info = new Info { ModuleType = "ECU-xxxx", ProjectName = "New Project", BusId = 0, Hidden = "false" } };
            this.Version = new VersionInfo { Description = "3.0 adds EVDR-0201A and EVDR-0101A system to file", Number = "3.0"};
            this.Security = new Entry[0];
            this.Description = new Description { File = string.Empty, Info = string.Empty };
            this.Monitor = new Parm[0];
            this.Control = new Parm[0];
            this.Monitor_OC = new ObservableCollection<Parm>();
            this.Control_OC = new ObservableCollection<Parm>();
            // One CANopen entry with Baud 250 and NodeId 1; the Baud number matches the BaudRate
            // enum's Baud250 value.
            this.CANOpenData = new[] { new CANopen { Baud = 250, NodeId = 1} };
            // J1939 defaults: id 0 and SA 0x22.
            this.J1939Data = new J1939Data { J1939Info = new J1939Info { id = 0, SA = 0x22} };
            this.ProprietaryFaults = new ProprietaryFault[0];
            // Cleared after all the assignments above, so any change events they raised through an
            // already attached handler are overridden.
            this.ProjectChanged = false;
            this.AddChangeListeners();
            DmcObject.Log.Trace("New project created");
        }

        /// <summary>
        /// Reads a whole project from fileLocation and copies each part into this instance, so
        /// anything holding a reference to this Project sees the new data.
        /// </summary>
        public override void DeserializeFromFile(string fileLocation)
        {
            //Remove change listener while loading file
            this.PropertyChanged -= this.OnProjectPropertyChanged;

            // Both readers are disposed by the using blocks even if deserialization throws.
            using (var fileStream = GetDecryptorStream(fileLocation))
            using (var reader = new StreamReader(fileStream))
            {
                // The root element is named "Impulse" rather than "Project", matching
                // SerializeToFile; if the names differ, Deserialize throws.
                var serializer = new XmlSerializer(typeof(Project), new XmlRootAttribute("Impulse"));
                var project = serializer.Deserialize(reader) as Project;

                //Transfer project from deserialized object to current object
                this.Version = project.Version;
                this.Description = project.Description;
                this.General = project.General;
                this.Security = project.Security;
                this.Monitor = project.Monitor;
                this.Control = project.Control;
                // Only entries whose Include is exactly "True" reach the view. For example,
                // Monitor entries with Include values "True", "False" and "true" give a view of
                // one.
                this.Monitor_OC = new ObservableCollection<Parm>(Array.FindAll(this.Monitor.ToArray(),
                    element => element.Include == "True"));
                this.Control_OC = new ObservableCollection<Parm>(Array.FindAll(this.Control.ToArray(),
                    element => element.Include == "True"));
                this.CANOpenData = project.CANOpenData;
                this.J1939Data = project.J1939Data;
                this.ProprietaryFaults = project.ProprietaryFaults;
                // A file without ProprietaryFaults or Security leaves those arrays null, so the
                // collection is built from an empty array instead.
                this.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>(this.ProprietaryFaults ?? new ProprietaryFault[0]);
                this.Security_OC = new ObservableCollection<Entry>(this.Security ?? new Entry[0]);
            }

            // Set before the listeners are hooked again, so neither the path nor the cleared flag
            // marks the project changed.
            this.ProjectFile = fileLocation;
            this.ProjectChanged = false;

            //Re-Add change listener
            this.AddChangeListeners();
            // Raised last, once the data, the path and the listeners are all in place.
            this.ProjectRefreshed(this, null);
            DmcObject.Log.Trace("Project {0} successfully deserialized from {1}", this.General.Info.ProjectName, this.ProjectFile);
        }

        /// <summary>
        /// Imports content from a module XML document with a Module root, overwriting the module
        /// type, project name, CANopen settings and the Control and Monitor arrays. It writes into
        /// General.Info, so General must already be set, for example by CreateNewProject. Security,
        /// J1939Data and ProprietaryFaults are left as they were.
        /// </summary>
        public void ReadModToProject(string fileName)
        {
            var runtimeXmlDoc = new XmlDocument();
            // With no resolver, Load does not fetch external DTDs or entities referenced by the
            // file.
            runtimeXmlDoc.XmlResolver = null;
            runtimeXmlDoc.Load(fileName);

            var node = runtimeXmlDoc.SelectSingleNode("Module/general");
            // Lookups use Attributes.GetNamedItem(...).Value, so a missing node or attribute
            // throws NullReferenceException and stops the import part-way, keeping whatever was
            // already assigned.
            var ecuType = node.Attributes.GetNamedItem("moduleType").Value;
            // Known codes are translated into model names; any other code is stored unchanged as
            // the module type, so "9999" stays "9999".
            switch (ecuType)
            {
                case "3606":
                    this.General.Info.ModuleType = "ECU-0809";
                    break;
                case "20382":
                case "20381":
                    this.General.Info.ModuleType = "ECU-0710";
                    break;
                case "2020":
                    this.General.Info.ModuleType = "ECU-2415";
                    break;
                case "2023":
                    this.General.Info.ModuleType = "ECU-2032";
                    break;
                case "2024":
                    this.General.Info.ModuleType = "ECU-2820";
                    break;
                default:
                    this.General.Info.ModuleType = ecuType;
                    break;
            }
            try
            {
                // A missing projectName node makes SelectSingleNode return null, and the resulting
                // exception is caught so a placeholder name is stored instead.
                this.General.Info.ProjectName = runtimeXmlDoc.SelectSingleNode("Module/general/projectName").InnerText;
            }
            catch
            {
                this.General.Info.ProjectName = "-------";
            }

            // The array is sized to the node count first and filled by position, so it matches the
            // file's CANopen nodes one to one and is empty when there are none.
            var CANopenDataFromXML = runtimeXmlDoc.SelectNodes("Module/CANopen");
            this.CANOpenData = new CANopen[CANopenDataFromXML.Count];
            var pos = 0;
            foreach (XmlNode childNode in CANopenDataFromXML)
            {
                // Integers go through Convert.ToInt32. A flag counts as set only when its text
                // equals "true" ignoring case, so any other text, such as "1", reads as false.
                this.CANOpenData[pos] = new CANopen
                {
                    id = Convert.ToInt32(childNode.Attributes.GetNamedItem("id").Value),
                    longMessage = childNode.Attributes.GetNamedItem("longMessage").Value.Equals("true", StringComparison.CurrentCultureIgnoreCase),
                    shortMessage = childNode.Attributes.GetNamedItem("shortMessage").Value.Equals("true", StringComparison.CurrentCultureIgnoreCase),
                    CANopenActive = childNode.Attributes.GetNamedItem("CANopenActive").Value.Equals("true", StringComparison.CurrentCultureIgnoreCase),
                    heartbeat = Convert.ToInt32(childNode.Attributes.GetNamedItem("heartbeat").Value),
                    NodeId = Convert.ToInt32(childNode.Attributes.GetNamedItem("nodeId").Value),
                    Baud = Convert.ToInt32(childNode.Attributes.GetNamedItem("baudRate").Value),
                    NodeIdFromFlash = childNode.Attributes.GetNamedItem("nodeIdFromFlash").Value.Equals("true", StringComparison.CurrentCultureIgnoreCase),
                };
                pos++;
            }

            // CanParms collects the future Control entries and mmParms the Monitor entries, each
            // in document order.
            var CanParms = new List<Parm>();
            var mmParms = new List<Parm>();
            //getting return/monitored parms
            var proprietaryBroadcastParms = runtimeXmlDoc.SelectNodes("Module/CANopenObjectList");
            // Walks three levels: each CANopenObjectList node gives BusId, each object below it
            // gives index and hidden, and each entry below that gives the sub-index, type and
            // description.
            foreach (XmlNode busChildNode1 in proprietaryBroadcastParms)
            {
                foreach (XmlNode busChildNode2 in busChildNode1.ChildNodes)
                {
                    foreach (XmlNode busChildNode3 in busChildNode2.ChildNodes)
                    {
                        //no EPEC BIT
                        if (Convert.ToInt32(busChildNode3.Attributes.GetNamedItem("use").Value) > 1)
                        {
                            // A use value above 1 sends the entry to Control with its limits and
                            // default; for example, use "2" comes here, while "1" or "0" falls to
                            // the Monitor branches below. Include is "True" only when the object's
                            // hidden is "false" and the bus id is "0".
                            CanParms.Add(new Parm
                            {
                                BusId =
                                    busChildNode1.Attributes.GetNamedItem("id").Value,
                                Include =
                                    busChildNode2.Attributes.GetNamedItem("hidden").Value == "false" &&
                                    busChildNode1.Attributes.GetNamedItem("id").Value == "0"
                                        ? "True"
                                        : "False",
                                Index =
                                    busChildNode2.Attributes.GetNamedItem("index").Value,
                                SubIndex =
                                    busChildNode3.Attributes.GetNamedItem("subIndex").Value,
                                ObjectType =
                                    busChildNode3.Attributes.GetNamedItem("objectType").Value,
                                DataType =
                                    Convert.ToByte(
                                        Convert.ToInt32(busChildNode3.Attributes.GetNamedItem("dataType").Value)),
                                Hidden =
                                    busChildNode2.Attributes.GetNamedItem("hidden").Value,
                                Name =
                                    busChildNode3.Attributes.GetNamedItem("description").Value,
                                LowLimit =
                                    busChildNode3.Attributes.GetNamedItem("lowLimit").Value,
                                HighLimit =
                                    busChildNode3.Attributes.GetNamedItem("highLimit").Value,
                                DefaultValue =
                                    busChildNode3.Attributes.GetNamedItem("defaultValue").Value,
                            });
                        }
                        else if (busChildNode3.Attributes.GetNamedItem("epecBitGeneration").Value.ToString().ToLower() ==
                                 "false")
                        {
                            //read EPEC node
                            mmParms.Add(new Parm
                            {
                                BusId = busChildNode1.Attributes.GetNamedItem("id").Value,
                                Include =
                                    busChildNode2.Attributes.GetNamedItem("hidden").Value == "false" &&
                                    busChildNode1.Attributes.GetNamedItem("id").Value == "0"
                                        ? "True"
                                        : "False",
                                Index = busChildNode2.Attributes.GetNamedItem("index").Value,
                                SubIndex =
                                    busChildNode3.Attributes.GetNamedItem("subIndex").Value,
                                ObjectType =
                                    busChildNode3.Attributes.GetNamedItem("objectType").Value,
                                DataType =
                                    Convert.ToByte(
                                        Convert.ToInt32(busChildNode3.Attributes.GetNamedItem("dataType").Value)),
                                Hidden = busChildNode2.Attributes.GetNamedItem("hidden").Value,
                                Name = busChildNode3.Attributes.GetNamedItem("description").Value,
                                BitMonitor = busChildNode3.Attributes.GetNamedItem("epecBitGeneration").Value,
                            });
                        }
                        else
                        {
                            //read EPEC bit generated
                            foreach (XmlNode epecChildNode2 in busChildNode3.ChildNodes)
                            {
                                // When epecBitGeneration is anything other than "false" (compared
                                // lower-cased), each child node becomes its own Monitor entry. It
                                // shares the object's index and sub-index and takes its name from
                                // the child's comment and its BitIndex from the child's index. An
                                // entry with no children adds nothing.
                                mmParms.Add(new Parm
                                {
                                    BusId = busChildNode1.Attributes.GetNamedItem("id").Value,
                                    Include =
                                        busChildNode2.Attributes.GetNamedItem("hidden").Value == "false" &&
                                        busChildNode1.Attributes.GetNamedItem("id").Value == "0"
                                            ? "True"
                                            : "False",
                                    Index =
                                        busChildNode2.Attributes.GetNamedItem("index").Value,
                                    SubIndex =
                                        busChildNode3.Attributes.GetNamedItem("subIndex").Value,
                                    ObjectType =
                                        busChildNode3.Attributes.GetNamedItem("objectType").Value,
                                    DataType =
                                        Convert.ToByte(
                                            Convert.ToInt32(busChildNode3.Attributes.GetNamedItem("dataType").Value)),
                                    Hidden =
                                        busChildNode2.Attributes.GetNamedItem("hidden").Value,
                                    Name =
                                        epecChildNode2.Attributes.GetNamedItem("comment").Value,
                                    BitMonitor =
                                        busChildNode3.Attributes.GetNamedItem("epecBitGeneration").Value,
                                    BitIndex = Convert.ToInt16(epecChildNode2.Attributes.GetNamedItem("index").Value),
                                });
                            }
                        }
                    }
                }
            }

            // Both arrays are replaced wholesale, so parameters from an earlier project are
            // dropped.
            this.Control = CanParms.ToArray();
            this.Monitor = mmParms.ToArray();

            // Cleared after all the assignments, so the import itself does not leave the project
            // marked changed.
            this.ProjectChanged = false;


            //Re-Add change listener
            this.AddChangeListeners();
            this.ProjectRefreshed(this, null);
        }

        /// <summary>
        /// Opens a saved project file only if its module type is one the converter accepts. A first
        /// pass reads just the moduleType attribute of the first Info element. A second pass
        /// deserializes the whole file, asks for credentials when it carries Security entries, and
        /// copies the result into this instance. Problems are shown in message boxes and end the
        /// method without loading.
        /// </summary>
        public void OpenIcfFile(string fileName)
        {
            // Only the empty string is rejected here.
            if (fileName == string.Empty)
            {
                DmcObject.Log.Warn("Cannot open a null filepath");
                return;
            }

            var moduleType = string.Empty;
            using (var fileStream = GetDecryptorStream(fileName))
            {
                using (var reader = new StreamReader(fileStream))
                {
                    using (var xmlReader = XmlReader.Create(reader))
                    {
                        // Positions the reader on the first Info element so that GetAttribute
                        // reads its moduleType.
                        xmlReader.ReadToFollowing("Info");
                        try
                        {
                            moduleType = xmlReader.GetAttribute("moduleType");
                        }
                        catch (Exception exception)
                        {
                            DmcObject.Log.Warn("Xml reader exception: {0}", exception.ToString());
                            // A reader error while getting the attribute is logged and shown, and
                            // nothing is loaded.
                            MessageBox.Show("Unable to determine module type from the selected configuration file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        if (string.IsNullOrEmpty(moduleType))
                        {
                            DmcObject.Log.Warn("No module type specified in the selected configuration file.");
                            MessageBox.Show("No module type specified in the selected configuration file.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                            return;
                        }

                        // Reads the rest of the document, so the first pass parses the whole file
                        // before it is closed.
                        while (xmlReader.Read())
                        {
                        }
                    }
                }
            }

            // A case-insensitive check against the accepted module types; any other type shows a
            // warning and leaves the project as it was.
            if (moduleType.Equals("ECU-xxxx", StringComparison.CurrentCultureIgnoreCase) ||
                moduleType.Equals("ECU-2415", StringComparison.CurrentCultureIgnoreCase) ||
                moduleType.Equals("ECU-2032", StringComparison.CurrentCultureIgnoreCase) ||
                moduleType.Equals("ECU-2820", StringComparison.CurrentCultureIgnoreCase) ||
                moduleType.Equals("ECU-0710R", StringComparison.CurrentCultureIgnoreCase) ||
                moduleType.Equals("ECU-0710", StringComparison.CurrentCultureIgnoreCase) ||
                moduleType.Equals("ECU-0809", StringComparison.CurrentCultureIgnoreCase))
            {
                //Remove change listener while loading file
                this.PropertyChanged -= this.OnProjectPropertyChanged;


                // The file is opened again because the first reader has been consumed; this pass
                // deserializes it in full.
                using (var fileStream = GetDecryptorStream(fileName))
                {
                    using (var reader = new StreamReader(fileStream))
                    {
                        // Uses the same root name as SerializeToFile and DeserializeFromFile, so
                        // files saved here can be opened by either loader.
                        var serializer = new XmlSerializer(typeof(Project), new XmlRootAttribute("Impulse"));
                        var project = serializer.Deserialize(reader) as Project;

                        //Transfer project from deserialized object to current object
                        if (project.Security.Count() > 0)
                        {
                            // Repeats the credential dialog until the typed user and password both
                            // equal one Entry's; Level is not compared. A wrong pair, or a dialog
                            // closed without a true result, shows the dialog again, and only a
                            // CancelRequest leaves without a match.
                            var subFlag = true;
                            while (subFlag)
                            {
                                var credential = new SecurityPopup();
                                // ShowDialog returns a nullable bool, and GetValueOrDefault treats
                                // null as false.
                                if (credential.ShowDialog().GetValueOrDefault() == true)
                                {
                                    if (credential.CancelRequest)
                                    {
                                        MessageBox.Show("File not opened", String.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
                                        // Returns before anything is copied into this instance.
                                        return;
                                    }

                                    if (credential.AnswerEntered)
                                    {
                                        foreach (var entry in project.Security)
                                        {
                                            // Plain string equality on both fields; the first
                                            // matching entry ends the search.
                                            if (entry.User == credential.Answer.User && entry.Password == credential.Answer.Password)
                                            {
                                                subFlag = false;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // Security is copied along with the rest, so the credentials a file
                        // demands stay with the project and are written back on the next save.
                        this.Security = project.Security;
                        this.Version = project.Version;
                        this.Description = project.Description;
                        this.General = project.General;
                        this.Monitor = project.Monitor;
                        this.Control = project.Control;
                        this.CANOpenData = project.CANOpenData;
                        this.J1939Data = project.J1939Data;
                        this.ProprietaryFaults = project.ProprietaryFaults;
                    }
                }

                // Set once all the data is copied, and before the listeners are hooked again, so
                // it does not count as a change.
                this.ProjectFile = fileName;
                this.ProjectChanged = false;

                //Re-Add change listener
                this.AddChangeListeners();
                this.ProjectRefreshed(this, null);
                DmcObject.Log.Trace("Project {0} successfully deserialized from {1}", this.General.Info.ProjectName, this.ProjectFile);
            }
            else
            {
                MessageBox.Show("Module type specified in the selected configuration file is not compatible with the converter.", string.Empty, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Writes the project under an "Impulse" root through the stream from GetEncryptorStream,
        /// then rebuilds the views and records fileLocation as the project's file.
        /// </summary>
        public override void SerializeToFile(string fileLocation)
        {
            
            // The views are nulled first so that XmlSerializer leaves them out; as public
            // read-write properties without XmlIgnore they would otherwise be written alongside
            // the arrays they come from.
            this.ProprietaryFaults_OC = null;
            this.Monitor_OC = null;
            this.Control_OC = null;
            this.Security_OC = null;

            using (var fileStream = GetEncryptorStream(fileLocation))
            {
                using (var writer = new StreamWriter(fileStream))
                {
                    // The root name must match the "Impulse" root that both loaders expect.
                    var serializer = new XmlSerializer(typeof(Project), new XmlRootAttribute("Impulse"));
                    serializer.Serialize(writer, this);
                }
            }
            DmcObject.Log.Trace("Project successfully saved to file");

            // Rebuilt from the arrays just written, so the views pick up any Include changes made
            // since the last load.
            this.Monitor_OC = new ObservableCollection<Parm>(Array.FindAll(this.Monitor.ToArray(),
                element => element.Include == "True"));
            this.Control_OC = new ObservableCollection<Parm>(Array.FindAll(this.Control.ToArray(),
                element => element.Include == "True"));
            this.ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>(this.ProprietaryFaults ?? new ProprietaryFault[0]);
            this.Security_OC = new ObservableCollection<Entry>(this.Security ?? new Entry[0]);
            this.ProjectFile = fileLocation;
            // Cleared last, because the assignments above may have set it through the change
            // handler.
            this.ProjectChanged = false;
        }

        /// <summary>
        /// Lets callers raise ProjectRefreshed without loading anything, with the same null event
        /// args the loaders use.
        /// </summary>
        public void ProjectRefresh()
        {
            this.ProjectRefreshed(this, null);
        }
        #endregion

        /// <summary>
        /// Hooks OnProjectPropertyChanged to the project itself, to each Parm in Control and
        /// Monitor, and to each ProprietaryFault; null arrays are skipped. Security entries and
        /// CANopen items are not hooked.
        /// </summary>
        private void AddChangeListeners()
        {
            this.PropertyChanged += this.OnProjectPropertyChanged;
            if (this.Control != null)
            {
                foreach (var parm in this.Control)
                {
                    parm.PropertyChanged += this.OnProjectPropertyChanged;
                }
            }
            if (this.Monitor != null)
            {
                foreach (var parm in this.Monitor)
                {
                    parm.PropertyChanged += this.OnProjectPropertyChanged;
                }
            }
            if (this.ProprietaryFaults != null)
            {
                foreach (var fault in this.ProprietaryFaults)
                {
                    fault.PropertyChanged += this.OnProjectPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Any property change other than ProjectChanged or ProjectFile marks the project changed.
        /// Skipping ProjectChanged keeps the flag's own notification from landing here again, and
        /// skipping ProjectFile lets a load or save set the path without marking an edit.
        /// </summary>
        private void OnProjectPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" && propertyChangedEventArgs.PropertyName != "ProjectFile")
                this.ProjectChanged = true;
        }
    }
}
