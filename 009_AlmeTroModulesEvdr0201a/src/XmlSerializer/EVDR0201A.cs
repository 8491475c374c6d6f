/*
 * Holds one module project as a tree of XML-serializable objects and moves it to and from a file
 * through the streams returned by GetDecryptorStream and GetEncryptorStream. CreateNewProject
 * fills the tree with built-in defaults. DeserializeFromFile reads a file whose root element is
 * Impulse and copies each section into the current instance, and SerializeToFile writes the
 * instance back with the same root. Both ways of filling the project first detach the change
 * handler, assign everything, clear ProjectChanged and then reattach the handler, so setting up
 * data never counts as an edit. After that, any PropertyChanged raised by the project or by an
 * element of Monitor, Control or ProprietaryFaults sets ProjectChanged, and a successful save
 * clears it.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using DmcLib.Logging;
using AlmeTro.Infrastructure.XmlSerializer;
using AlmeTro.Modules.Evdr0201a.Enums;



namespace AlmeTro.Modules.Evdr0201a.XmlSerializer
{
    /// <summary>
    /// Exported through MEF, so a composition container can supply this project type by its own
    /// type. The base class supplies General, Version, Description, ProjectChanged, SetProperty,
    /// PropertyChanged and the stream helpers used below.
    /// </summary>
    [Serializable]
    [Export]
    public class Evdr0201aProject : ProjectData
    {
        /// <summary>
        /// Starts with an empty delegate, so ProjectRefreshed() can be invoked without a null check
        /// even when nobody has subscribed. It is raised after a file load and by ProjectRefresh.
        /// </summary>
        public event ProjectRefreshHandler ProjectRefreshed = delegate { };

        private string _Security;

        /// <summary>
        /// Serialized as a plain element named Security. DeserializeFromFile copies it from the
        /// loaded object, and CreateNewProject resets it to an empty string.
        /// </summary>
        public string Security
        {
            get
            {
                return _Security;
            }
            set
            {
                SetProperty(ref _Security, value);
            }
        }

        private Parm[] _Monitor;

        /// <summary>
        /// Written as a Monitor element that wraps one Parm element per entry. A null array is left
        /// out of the file and skipped by AddChangeListeners.
        /// </summary>
        [XmlArray("Monitor")]
        [XmlArrayItem("Parm")]
        public Parm[] Monitor
        {
            get
            {
                return _Monitor;
            }
            set
            {
                _Monitor = value;
            }
        }

        private Parm[] _Control;

        /// <summary>
        /// Uses the same wrapped-array layout as Monitor, under a Control element. CreateNewProject
        /// fills it with the default parameter table.
        /// </summary>
        [XmlArray("Control")]
        [XmlArrayItem("Parm")]
        public Parm[] Control
        {
            get
            {
                return _Control;
            }
            set
            {
                SetProperty(ref _Control, value);
            }
        }

        private J1939Data _J1939Data;

        /// <summary>
        /// Serialized as one J1939Data element holding a J1939Info child, whose SA and Baud are
        /// attributes. AddChangeListeners subscribes to neither this object nor its J1939Info.
        /// </summary>
        [XmlElement("J1939Data")]
        public J1939Data J1939Data
        {
            get
            {
                return _J1939Data;
            }
            set
            {
                SetProperty(ref _J1939Data, value);
            }
        }

        private ProprietaryFault[] _ProprietaryFaults;

        /// <summary>
        /// Each fault is written as an element named SPN inside a ProprietaryFaults wrapper, with
        /// Code and Description as attributes on that element.
        /// </summary>
        [XmlArray("ProprietaryFaults")]
        [XmlArrayItem("SPN")]
        public ProprietaryFault[] ProprietaryFaults
        {
            get
            {
                return _ProprietaryFaults;
            }
            set
            {
                SetProperty(ref _ProprietaryFaults, value);
            }
        }

        private string _ProjectFile;

        /// <summary>
        /// Kept out of the XML, so a file never records its own location. DeserializeFromFile sets
        /// it to the path it read, and OnProjectPropertyChanged ignores changes to it.
        /// </summary>
        [XmlIgnore]
        public string ProjectFile
        {
            get
            {
                return _ProjectFile;
            }
            set
            {
                SetProperty(ref _ProjectFile, value);
            }
        }


        /// <summary>
        /// Builds a fresh project in memory: header info, empty security and description, 3 monitor
        /// entries, 61 control entries and J1939 settings. It then marks the project unchanged and
        /// reattaches change tracking. Unlike DeserializeFromFile, it does not raise
        /// ProjectRefreshed.
        /// </summary>
        public void CreateNewProject()
        {
            // Detached first so the assignments below don't set ProjectChanged, and so
            // AddChangeListeners at the end doesn't add a second project-level subscription.
            // Removing a handler that was never added does nothing, so this also works on an
            // instance that was never tracked.
            PropertyChanged -= OnProjectPropertyChanged;
            // ModuleType is a plain string here, the same text as the EVDR0201A description in the
            // module-type enum. No enum value is stored.
            General = new GeneralInfo
                        {
                            Info = new Info { ModuleType = "EVDR-0201A", ProjectName = "New Project" }
                        };
            Version = new VersionInfo
                          {
                              Description = "3.0 adds EVDR-0201A and EVDR-0101A system to file",
                              Number = "3.0"
                          };

            // Set while the handler is detached, so resetting it does not mark the project as
            // changed.
            Security = string.Empty;

            Description = new Description { File = string.Empty, Info = string.Empty };
            // Three monitor entries with SPNs 520330, 520331 and 520332. Each has a default and
            // low limit of 0; the first two cap at 65535 and the third at 255.
            Monitor = new[] {new Parm
                                    {
                                        // Only Spn, the limits, DataType and DefaultValue are set.
                                        // Name stays null, so XmlSerializer writes no Name
                                        // attribute for these entries.
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520330
                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520331
                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520332
                                    }
                                    };

            // 61 control entries, ordered by SPN in four runs: 520200–520210 (11 entries),
            // 520300–520307 (8), 520400–520420 (21) and 520500–520520 (21). XmlSerializer writes
            // them to the file in this array order.
            Control = new[] {new Parm
                                    {
                                        // As in Monitor, Name is left null on every control entry,
                                        // and Spn is the only identifier. The limits are decimals,
                                        // so a file can carry fractional values even though all
                                        // these defaults are whole numbers.
                                        DefaultValue = 34,
                                        HighLimit = 240,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520200

                                    }, new Parm
                                    {
                                        DefaultValue = 3,
                                        HighLimit = 3,
                                        LowLimit = 2,
                                        DataType = 5,
                                        Spn = 520201

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520202

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520203

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520204

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520205

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520206

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520207

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520208

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 255,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520209

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520210

                                    }, new Parm
                                    {
                                        DefaultValue = 1,
                                        HighLimit = 12,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520300

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 1,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520301

                                    }, new Parm
                                    {
                                        DefaultValue = 61450,
                                        HighLimit = 65535,
                                        LowLimit = 61440,
                                        DataType = 6,
                                        Spn = 520302
                                    }, new Parm
                                    {
                                        DefaultValue = 100,
                                        HighLimit = 65535,
                                        LowLimit = 10,
                                        DataType = 6,
                                        Spn = 520303

                                    }, new Parm
                                    {
                                        DefaultValue = 20,
                                        HighLimit = 400,
                                        LowLimit = 40,
                                        DataType = 5,
                                        Spn = 520304

                                    }, new Parm
                                    {
                                        DefaultValue = 20,
                                        HighLimit = 400,
                                        LowLimit = 40,
                                        DataType = 5,
                                        Spn = 520305

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 10000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520306

                                    }, new Parm
                                    {
                                        DefaultValue = 10000,
                                        HighLimit = 10000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520307

                                    }, new Parm
                                    {
                                        DefaultValue = 1,
                                        HighLimit = 2,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520400

                                    }, new Parm
                                    {
                                        DefaultValue = 61440,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520401

                                    }, new Parm
                                    {
                                        DefaultValue = 1,
                                        HighLimit = 48,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520402

                                    }, new Parm
                                    {
                                        DefaultValue = 10,
                                        HighLimit = 16,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520403

                                    }, new Parm
                                    {
                                        DefaultValue = 1000,
                                        HighLimit = 65535,
                                        LowLimit = 10,
                                        DataType = 6,
                                        Spn = 520404

                                    }, new Parm
                                    {
                                        DefaultValue = 5500,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520405

                                    }, new Parm
                                    {
                                        DefaultValue = 5500,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520406

                                    }, new Parm
                                    {
                                        DefaultValue = 5500,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520407

                                    }, new Parm
                                    {
                                        DefaultValue = 5500,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520408

                                    }, new Parm
                                    {
                                        DefaultValue = 5500,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520409

                                    }, new Parm
                                    {
                                        DefaultValue = 8000,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520410

                                    }, new Parm
                                    {
                                        DefaultValue = 9500,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520411

                                    }, new Parm
                                    {
                                        DefaultValue = 200,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520412

                                    }, new Parm
                                    {
                                        DefaultValue = 200,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520413

                                    }, new Parm
                                    {
                                        DefaultValue = 200,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520414

                                    }, new Parm
                                    {
                                        DefaultValue = 200,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520415

                                    }, new Parm
                                    {
                                        DefaultValue = 1200,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520416

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520417

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520418

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520419

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520420

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 2,
                                        LowLimit = 0,
                                        DataType = 5,
                                        Spn = 520500

                                    }, new Parm
                                    {
                                        DefaultValue = 61440,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520501

                                    }, new Parm
                                    {
                                        DefaultValue = 1,
                                        HighLimit = 48,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520502

                                    }, new Parm
                                    {
                                        DefaultValue = 10,
                                        HighLimit = 16,
                                        LowLimit = 1,
                                        DataType = 5,
                                        Spn = 520503

                                    }, new Parm
                                    {
                                        DefaultValue = 1000,
                                        HighLimit = 65535,
                                        LowLimit = 10,
                                        DataType = 6,
                                        Spn = 520504

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520505

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520506

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520507

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520508

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520509

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520510

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520511

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520512

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520513

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520514

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520515

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 2000,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520516

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520517

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520518

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520519

                                    }, new Parm
                                    {
                                        DefaultValue = 0,
                                        HighLimit = 65535,
                                        LowLimit = 0,
                                        DataType = 6,
                                        Spn = 520520
                                    }
                                    };

            // J1939Data wraps a single J1939Info. Both objects are created here, so on a new
            // project J1939Data.J1939Info is never null.
            J1939Data = new J1939Data
                            {
                                J1939Info = new J1939Info
                                {
                                    Baud = 250,
                                    SA = 34
                                }
                            };

            // Cleared after all the assignments and before listeners are reattached, so creating
            // the project never reads as an unsaved edit.
            ProjectChanged = false;
            // Subscribes the handler to the project and to each element of the newly built Monitor
            // and Control arrays.
            AddChangeListeners();

            Log.Trace("New project created");
        }

        /// <summary>
        /// Loads a project file into this instance rather than returning a new one. The XML is read
        /// into a temporary Evdr0201aProject and each serialized section is copied across. Tracking
        /// is then reset, and subscribers are told through ProjectRefreshed.
        /// </summary>
        public override void DeserializeFromFile(string fileLocation)
        {
            // Same reason as in CreateNewProject: the section copies below must not set
            // ProjectChanged, and AddChangeListeners must not stack a second project-level
            // subscription.
            PropertyChanged -= OnProjectPropertyChanged;

            // Disposing the StreamReader at the end of the using block also disposes the stream
            // returned by GetDecryptorStream.
            using (var sr = new StreamReader(GetDecryptorStream(fileLocation)))
            {
                // The root element name Impulse must match the one SerializeToFile uses. A file
                // with any other root makes Deserialize throw InvalidOperationException.
                var xsl = new System.Xml.Serialization.XmlSerializer(typeof(Evdr0201aProject), new XmlRootAttribute("Impulse"));
                // Malformed XML also makes Deserialize throw InvalidOperationException. In that
                // case no section of this instance is replaced, and the handler detached above
                // stays detached.
                var project = xsl.Deserialize(sr) as Evdr0201aProject;

                // Eight sections are copied. ProjectFile is XmlIgnore and is set from fileLocation
                // instead. Because the instance itself is not replaced, existing ProjectRefreshed
                // subscribers stay attached.
                Version = project.Version;
                Description = project.Description;
                General = project.General;
                Security = project.Security;
                Monitor = project.Monitor;
                Control = project.Control;
                J1939Data = project.J1939Data;
                ProprietaryFaults = project.ProprietaryFaults;
                
            }

            // Set after the copies, so the path matches what was actually loaded. The handler is
            // still detached at this point and ignores ProjectFile anyway.
            ProjectFile = fileLocation;

            // Cleared before AddChangeListeners, so the freshly loaded data counts as saved.
            ProjectChanged = false;

            // Subscribes to the project and to the loaded Control, Monitor and ProprietaryFaults
            // elements. Any of those arrays that is missing from the file is null and skipped.
            AddChangeListeners();

            // Raised only after the data is copied and tracking is restored, so handlers see the
            // complete loaded project with ProjectChanged false.
            ProjectRefreshed();

            // Reads General.Info.ProjectName, so a file without a General or Info element throws
            // NullReferenceException here. By then the load and the refresh event have already
            // taken effect.
            Log.Trace("Project {0} successfully deserialized from {1}", General.Info.ProjectName, ProjectFile);

        }

        /// <summary>
        /// Writes this instance as XML with the Impulse root through the stream returned by
        /// GetEncryptorStream, then clears ProjectChanged. ProjectFile is neither updated here nor
        /// written to the file.
        /// </summary>
        public override void SerializeToFile(string fileLocation)
        {
            // Disposing the StreamWriter flushes buffered text and disposes the encryptor stream
            // before ProjectChanged is cleared.
            using (var sw = new StreamWriter(GetEncryptorStream(fileLocation)))
            {
                // Uses the same serializer setup as DeserializeFromFile, so a saved file loads
                // back with the same root element and layout.
                var xsl = new System.Xml.Serialization.XmlSerializer(typeof(Evdr0201aProject), new XmlRootAttribute("Impulse"));
                // Writes public read/write properties that are not XmlIgnore. Events such as
                // ProjectRefreshed and the ProjectFile path are not part of the output.
                xsl.Serialize(sw, this);
            }

            // Reached only if serialization succeeded. An exception above skips this line, leaving
            // ProjectChanged as it was, so the project still reads as unsaved.
            ProjectChanged = false;
            Log.Trace("Project successfully saved to file");
        }

        /// <summary>
        /// Subscribes OnProjectPropertyChanged to the project and to each element of Control,
        /// Monitor and ProprietaryFaults. It removes no earlier subscription, so both callers
        /// detach the project-level handler before the data is replaced.
        /// </summary>
        private void AddChangeListeners()
        {
            PropertyChanged += OnProjectPropertyChanged;

            // An array is null when a file has no such section, so each array is checked before
            // iterating.
            if (Control != null)
            {
                foreach (var parm in Control)
                {
                    parm.PropertyChanged += OnProjectPropertyChanged;
                }
            }
            if (Monitor != null)
            {
                foreach (var parm in Monitor)
                {
                    parm.PropertyChanged += OnProjectPropertyChanged;
                }
            }
            // Each fault's notifications go to the same handler as the parameters', so editing a
            // fault's Code or Description marks the project as changed.
            if (ProprietaryFaults != null)
            {
                foreach (var proprietaryFault in ProprietaryFaults)
                {
                    proprietaryFault.PropertyChanged += OnProjectPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Sets ProjectChanged for any change notification from the project or a tracked element,
        /// whatever the sender. Only the property name is compared. Neither Parm nor
        /// ProprietaryFault has a property called ProjectChanged or ProjectFile.
        /// </summary>
        private void OnProjectPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Excluding ProjectChanged stops the act of clearing the flag from setting it again
            // through this handler. Excluding ProjectFile lets a path be recorded without marking
            // the project dirty. Example: a notification named DefaultValue from a Parm sets
            // ProjectChanged to true, while one named ProjectFile leaves it false.
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" &&
                propertyChangedEventArgs.PropertyName != "ProjectFile")
                ProjectChanged = true;
        }

        /// <summary>
        /// Raises ProjectRefreshed on demand with the current data: the same event
        /// DeserializeFromFile raises after a load, but without reading a file or touching
        /// ProjectChanged.
        /// </summary>
        public void ProjectRefresh()
        {
            ProjectRefreshed();
        }
    }


    /// <summary>
    /// Wrapper serialized as the J1939Data element. Its only content is the J1939Info child.
    /// </summary>
    [Serializable]
    public class J1939Data : DmcLib.Events.NotifyPropertyChanged
    {
        private J1939Info _J1939Info;

        /// <summary>
        /// Serialized as a child element named J1939Info, because no XML attribute renames it.
        /// </summary>
        public J1939Info J1939Info
        {
            get
            {
                return _J1939Info;
            }
            set
            {
                SetProperty(ref _J1939Info, value);
            }
        }
    }

    /// <summary>
    /// Bus settings stored as two attributes on the J1939Info element. Neither setter checks a
    /// range.
    /// </summary>
    [Serializable]
    public class J1939Info : DmcLib.Events.NotifyPropertyChanged
    {
        private int _SA;

        [XmlAttribute("SA")]
        public int SA
        {
            get
            {
                return _SA;
            }
            set
            {
                SetProperty(ref _SA, value);
            }
        }

        /// <summary>
        /// Plain int attribute. CreateNewProject sets it to 250, and a loaded file may carry any
        /// int.
        /// </summary>
        private int _Baud;

        [XmlAttribute("Baud")]
        public int Baud
        {
            get
            {
                return _Baud;
            }
            set
            {
                SetProperty(ref _Baud, value);
            }
        }
    }

    /// <summary>
    /// One parameter entry in Monitor or Control, written entirely as XML attributes on a Parm
    /// element. No setter checks that DefaultValue lies between LowLimit and HighLimit.
    /// </summary>
    [Serializable]
    public class Parm : DmcLib.Events.NotifyPropertyChanged
    {
        private uint _Spn;

        /// <summary>
        /// Written under the attribute name SPN, while the property is Spn. XML names are
        /// case-sensitive, so files must use SPN.
        /// </summary>
        [XmlAttribute("SPN")]
        public uint Spn
        {
            get
            {
                return _Spn;
            }
            set
            {
                SetProperty(ref _Spn, value);
            }
        }

        /// <summary>
        /// Written as an attribute named Name. When the value is null, the attribute is left out.
        /// </summary>
        private string _Name;

        [XmlAttribute]
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                SetProperty(ref _Name, value);
            }
        }

        /// <summary>
        /// A byte, so a file value outside 0–255 fails to parse. CreateNewProject uses only 5 and
        /// 6.
        /// </summary>
        private byte _DataType;

        [XmlAttribute]
        public byte DataType
        {
            get
            {
                return _DataType;
            }
            set
            {
                SetProperty(ref _DataType, value);
            }
        }

        /// <summary>
        /// The limits and default are decimals, which XmlSerializer writes and parses with
        /// invariant formatting, e.g. 2.5 rather than a culture-specific 2,5.
        /// </summary>
        private decimal _LowLimit;

        [XmlAttribute]
        public decimal LowLimit
        {
            get
            {
                return _LowLimit;
            }
            set
            {
                SetProperty(ref _LowLimit, value);
            }
        }

        private decimal _HighLimit;

        [XmlAttribute]
        public decimal HighLimit
        {
            get
            {
                return _HighLimit;
            }
            set
            {
                SetProperty(ref _HighLimit, value);
            }
        }

        /// <summary>
        /// Has the same decimal type and attribute form as the limits. The value is stored exactly
        /// as given, with no clamping to the limits.
        /// </summary>
        private decimal _DefaultValue;

        [XmlAttribute]
        public decimal DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                SetProperty(ref _DefaultValue, value);
            }
        }
    }

    /// <summary>
    /// A fault entry, written as an element named SPN (the name comes from the project's array item
    /// setting), with Code and Description as attributes.
    /// </summary>
    [Serializable]
    public class ProprietaryFault : DmcLib.Events.NotifyPropertyChanged
    {
        /// <summary>
        /// A uint attribute, so a negative or non-numeric value in the file fails deserialization.
        /// </summary>
        private uint _Code;

        [XmlAttribute]
        public uint Code
        {
            get
            {
                return _Code;
            }
            set
            {
                SetProperty(ref _Code, value);
            }
        }

        /// <summary>
        /// A plain string attribute, separate from the project's Description section. A null value
        /// is left out of the file.
        /// </summary>
        private string _Description;

        [XmlAttribute]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                SetProperty(ref _Description, value);
            }
        }
    }

}
