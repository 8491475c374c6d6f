/*
 * Holds one project as an XML-serializable model and builds its default contents. CreateNewProject
 * fills every section with fixed defaults: Monitor and Control parameter tables keyed by Spn,
 * custom text and pin text entries keyed by BlockID, J1939 settings and an empty fault list. It
 * then attaches change listeners and clears the dirty flag. DeserializeFromFile rebuilds those
 * defaults first, reads an "Impulse"-rooted XML document, and copies file values onto matching
 * default entries, so keys the defaults lack are dropped. SerializeToFile pulls current state from
 * the service tool and diagram view model, then writes the same XML shape.
 */
using DmcLib.Logging;
using AlmeTro.Infrastructure.XmlSerializer;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
using Microsoft.Practices.ServiceLocation;
using Microsoft.Practices.Prism.Regions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using System.Xml;
using System.ComponentModel.Composition;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    /// <summary>
    /// [Export] makes the type available through MEF composition. General, Version, Description,
    /// ProjectChanged, SetProperty and the encryptor and decryptor stream helpers are used here
    /// without being declared, so they come from the ProjectData base class.
    /// </summary>
    [Serializable]
    [Export]
    public class Ecdr0506aProject : ProjectData
    {

        /// <summary>
        /// These are public fields, not properties, so assigning them raises no change
        /// notification. XmlSerializer still writes them as RetainST and MonitorST arrays of Block
        /// elements. They stay null in a new project until SerializeToFile copies them from the
        /// service tool or DeserializeFromFile copies them from the file.
        /// </summary>
        [XmlArrayItem("Block")]
        [XmlArray("RetainST")]
        public ObservableCollection<STBlock> RetainST = null;
        /// <summary>
        /// Filled from the same sources and at the same points as RetainST, and serialized the same
        /// way.
        /// </summary>
        [XmlArrayItem("Block")]
        [XmlArray("MonitorST")]
        public ObservableCollection<STBlock> MonitorST = null;

        private string _Security;
        /// <summary>
        /// Kept as plain text in the project and compared verbatim by PasswordEntered. A non-empty
        /// value makes DeserializeFromFile ask for it before copying the rest of the file.
        /// CreateNewProject only replaces a null value, so a value left from an earlier load
        /// survives a rebuild.
        /// </summary>
        public string Security
        {
            get { return _Security; }
            // The property name passed to SetProperty is the PropertyName that
            // OnProjectPropertyChanged checks, so a change here counts as an edit once listeners
            // are attached.
            set { SetProperty<string>(ref _Security, value, "Security"); }
        }


        /// <summary>
        /// Unlike the other array properties, this setter assigns the field directly without
        /// SetProperty, so replacing the whole array sends no PropertyChanged. Edits to individual
        /// Parm items still reach OnProjectPropertyChanged through AddChangeListeners.
        /// </summary>
        private Parm[] _Monitor;
        [XmlArray("Monitor")]
        [XmlArrayItem("Parm")]
        public Parm[] Monitor
        {
            get { return _Monitor; }
            set { _Monitor = value; }
        }
        
        
        /// <summary>
        /// After CreateNewProject this holds 4,672 Parm entries: 39 fixed ones plus generated runs.
        /// The merge in DeserializeFromFile only updates entries whose Spn already exists here, so
        /// this table decides which control values a file can set.
        /// </summary>
        private Parm[] _Control;
        [XmlArray("Control")]
        [XmlArrayItem("Parm")]
        public Parm[] Control
        {
            get { return _Control; }
            set { SetProperty<Parm[]>(ref _Control, value, "Control"); }
        }


        /// <summary>
        /// Entries are matched by BlockID when a file is loaded. CreateNewProject lays them out in
        /// runs that start at multiples of 256, so runs cannot overlap as long as each count stays
        /// below 256.
        /// </summary>
        private CusTxt[] _CustomTxt;
        [XmlArrayItem("CusTxt")]
        [XmlArray("CustomTxt")]
        public CusTxt[] CustomTxt
        {
            get { return _CustomTxt; }
            set { SetProperty<CusTxt[]>(ref _CustomTxt, value, "CustomTxt"); }
        }


        /// <summary>
        /// BlockIDs 4864 to 5115 used here also occur in CustomTxt's run starting at 4864. The two
        /// arrays are searched separately during loading, so the shared numbers never cross between
        /// them.
        /// </summary>
        private PinText[] _MacroPinTxt;
        [XmlArray("MacroPinTxt")]
        [XmlArrayItem("PinText")]
        public PinText[] MacroPinTxt
        {
            get { return _MacroPinTxt; }
            set { SetProperty<PinText[]>(ref _MacroPinTxt, value, "MacroPinTxt"); }
        }

        private List<CommentBox> _CommentBoxes;
        /// <summary>
        /// [XmlElement] on a list writes each item as a CommentBox element directly under the root,
        /// with no wrapping array element. Loading replaces the whole list; it is not merged like
        /// the keyed arrays.
        /// </summary>
        [XmlElement("CommentBox")]
        public List<CommentBox> CommentBoxes
        {
            get { return _CommentBoxes; }
            set { SetProperty<List<CommentBox>>(ref _CommentBoxes, value, "CommentBoxes"); }
        }

        /// <summary>
        /// CreateNewProject builds default J1939 settings only when this is null.
        /// DeserializeFromFile then overwrites it with whatever the file held.
        /// </summary>
        private J1939Data _J1939Data;
        [XmlElement("J1939Data")]
        public J1939Data J1939Data
        {
            get { return _J1939Data; }
            set { SetProperty<J1939Data>(ref _J1939Data, value, "J1939Data"); }
        }

        /// <summary>
        /// An observable copy of ProprietaryFaults. It has no Xml attribute, so XmlSerializer also
        /// writes it under its own element name. Loading ignores that element and rebuilds this
        /// collection from the array instead. The two are separate containers, so adding to one
        /// does not change the other.
        /// </summary>
        private ObservableCollection<ProprietaryFault> _ProprietaryFaults_OC;
        public ObservableCollection<ProprietaryFault> ProprietaryFaults_OC
        {
            get { return _ProprietaryFaults_OC; }
            set { SetProperty<ObservableCollection<ProprietaryFault>>(ref _ProprietaryFaults_OC, value, "ProprietaryFaults_OC"); }
        }

        private ProprietaryFault[] _ProprietaryFaults;
        /// <summary>
        /// Written as a ProprietaryFaults element holding SPN items. New projects start with an
        /// empty array, which also gives AddChangeListeners a non-null array to walk.
        /// </summary>
        [XmlArray("ProprietaryFaults")]
        [XmlArrayItem("SPN")]
        public ProprietaryFault[] ProprietaryFaults
        {
            get { return _ProprietaryFaults; }
            set { SetProperty<ProprietaryFault[]>(ref _ProprietaryFaults, value, "ProprietaryFaults"); }
        }
        
        private string _ProjectFile;
        /// <summary>
        /// [XmlIgnore] keeps the path out of the saved XML. Its change notification is excluded in
        /// OnProjectPropertyChanged, so setting it after a load does not mark the project as
        /// edited.
        /// </summary>
        [XmlIgnore]
        public string ProjectFile
        {
            get { return _ProjectFile; }
            set { SetProperty<string>(ref _ProjectFile, value, "ProjectFile"); }
        }

        /// <summary>
        /// Starts with an empty delegate, so ProjectRefresh and DeserializeFromFile can raise it
        /// with no null check when nobody subscribes. Both callers pass a null sender and null
        /// args.
        /// </summary>
        public event ProjectRefreshHandler ProjectRefreshed = delegate(object sender, EventArgs e) { };



        /// <summary>
        /// Replaces every section with defaults. DeserializeFromFile depends on it for the full set
        /// of keyed entries that file values are merged into, so an Spn or BlockID left out here
        /// can never be loaded from a file. The method ends by attaching change listeners, clearing
        /// ProjectChanged and raising ProjectRefreshed.
        /// </summary>
        public void CreateNewProject()
        {

            // DeserializeFromFile rewrites older files' "ECDR-0506A" to this same ModuleType
            // string, so both places must change together.
            General = new GeneralInfo()
            {
                Info = new Info()
                {
                    ModuleType = "ECDR-0506A-001",
                    ProjectName = "New Project"
                }
            };

            // Unlike Security and J1939Data, Version is replaced unconditionally. A later load
            // overwrites it with the file's VersionInfo.
            Version = new VersionInfo()
            {
                Description = "3.0 adds ECDR-0506a and ECDR-0101A system to file",
                Number = "3.0"
            };

            // Only a null is replaced. A non-null Security from an earlier load is kept, and
            // DeserializeFromFile sets it from the file right after calling this method.
            if (Security == null)
                Security = String.Empty;

            // Empty strings rather than nulls, so a new project serializes a Description element
            // with both fields present.
            Description = new Description()
            {
                File = String.Empty,
                Info = String.Empty
            };


            #region Monitor
            // The 26 entries start at Spn 520325, then run without gaps from 520332 to 520356. All
            // are UInt16 ranged from 0 with default 0. Only 520336 has an upper limit of 255
            // instead of 65535. The size in brackets must equal the number of initializers or the
            // code will not compile.
            Monitor = new Parm[26] { 
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520325
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520332
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520333
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520334
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520335
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520336
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520337
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520338
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520339
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520340
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520341
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520342
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520343
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520344
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520345
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520346
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520347
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520348
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520349
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520350
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520351
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520352
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520353
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520354
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520355
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520356
                }
            };
            // Each Name comes from casting Spn to SPN and calling ToDescriptionString; the table
            // does not store names. DeserializeFromFile never copies Name from the file, so these
            // derived names stand. They are set before AddChangeListeners runs at the end of this
            // method, so these assignments cannot mark the project as changed.
            foreach (Parm parm in Monitor)
            {
                parm.Name = ((SPN)parm.Spn).ToDescriptionString();
            }
           
            #endregion

            #region Control

            // Control starts as a list of 39 fixed entries: Spn 520200 to 520213 and 520300 to
            // 520324. The generated runs below are appended after them, and the list becomes the
            // Control array at the end.
            List<Parm> parmList = new List<Parm>()
            {
                new Parm()
                {
                    // Every Parm built in this method uses DataTypes.UInt16, so 65535 is the
                    // widest HighLimit. Defaults are written in decimal or hex interchangeably;
                    // for example, 0xFFFF is 65535 and 0xF000 is 61440.
                    DefaultValue=128,
                    HighLimit=247,
                    LowLimit=1,
                    DataType=DataTypes.UInt16,
                    Spn=520200
                },
                new Parm()
                {
                    DefaultValue=3,
                    HighLimit=3,
                    LowLimit=2,
                    DataType=DataTypes.UInt16,
                    Spn=520201
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520202
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520203
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520204
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520205
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520206
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520207
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520208
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=255,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520209
                },
                new Parm()
                {
                    DefaultValue=0xFFFF,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520210
                },
                new Parm()
                {
                    DefaultValue=0xFFFF,
                    HighLimit=65535,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520211
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=127,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520212
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=10000,
                    LowLimit=10,
                    DataType=DataTypes.UInt16,
                    Spn=520213
                },
                new Parm()
                {
                    DefaultValue=1,
                    HighLimit=8,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520300
                },
                new Parm()
                {
                    DefaultValue=1,
                    HighLimit=8,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520301
                },
                new Parm()
                {
                    DefaultValue=1,
                    HighLimit=8,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520302
                },
                new Parm()
                {
                    DefaultValue=1,
                    HighLimit=8,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520303
                },
                new Parm()
                {
                    DefaultValue=8,
                    HighLimit=12,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520304
                },
                new Parm()
                {
                    DefaultValue=8,
                    HighLimit=12,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520305
                },
                new Parm()
                {
                    DefaultValue=200,
                    HighLimit=400,
                    LowLimit=40,
                    DataType=DataTypes.UInt16,
                    Spn=520306
                },
                new Parm()
                {
                    DefaultValue=200,
                    HighLimit=400,
                    LowLimit=40,
                    DataType=DataTypes.UInt16,
                    Spn=520307
                },
                new Parm()
                {
                    DefaultValue=200,
                    HighLimit=400,
                    LowLimit=40,
                    DataType=DataTypes.UInt16,
                    Spn=520308
                },
                new Parm()
                {
                    DefaultValue=200,
                    HighLimit=400,
                    LowLimit=40,
                    DataType=DataTypes.UInt16,
                    Spn=520309
                },
                new Parm()
                {
                    DefaultValue=200,
                    HighLimit=400,
                    LowLimit=40,
                    DataType=DataTypes.UInt16,
                    Spn=520310
                },
                new Parm()
                {
                    DefaultValue=7,
                    HighLimit=100,
                    LowLimit=4,
                    DataType=DataTypes.UInt16,
                    Spn=520311
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=1,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520312
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=1,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520313
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=1,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520314
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=1,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520315
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=1,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520316
                },
                new Parm()
                {
                    DefaultValue=1300,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520317
                },
                new Parm()
                {
                    DefaultValue=1300,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520318
                },
                new Parm()
                {
                    DefaultValue=1300,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520319
                },
                new Parm()
                {
                    DefaultValue=1300,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520320
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520321
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520322
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520323
                },
                new Parm()
                {
                    DefaultValue=0,
                    HighLimit=10000,
                    LowLimit=0,
                    DataType=DataTypes.UInt16,
                    Spn=520324
                }
            };

            // One uint counter serves every generated run. Each run resets it to a base value and
            // post-increments it once per Add, so Spn values within a run are consecutive in the
            // order the Add calls appear.
            uint blockIDCounter;

            blockIDCounter = 1;
            // Adds seven entries, Spn 1 to 7, each ranged 0 to 5632 with default 0. The counter
            // finishes at 8 before being reset.
            for (int i = 0; i < 7; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 5632,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Six iterations of two entries each give Spn 1000 to 1011. Iterations 0 to 3 (1000 to
            // 1007) add a pair ranged 0 to 5000, whose second member defaults to 5000. Iterations
            // 4 and 5 (1008 to 1011) add pairs ranged 0 to 2, with defaults 0 and 2.
            blockIDCounter = 1000;
            for (int i = 0; i < 6; i++)
            {
                if(i < 4)
                {
               
                    parmList.Add(new Parm()
                    {
                        DefaultValue = 0x00,
                        HighLimit = 5000,
                        LowLimit = 0,
                        DataType = DataTypes.UInt16,
                        Spn = blockIDCounter++
                    });

                    parmList.Add(new Parm()
                    {
                        DefaultValue = 5000,
                        HighLimit = 5000,
                        LowLimit = 0,
                        DataType = DataTypes.UInt16,
                        Spn = blockIDCounter++
                    });
                }
                else
                {
                    parmList.Add(new Parm()
                    {
                        DefaultValue = 0x00,
                        HighLimit = 2,
                        LowLimit = 0,
                        DataType = DataTypes.UInt16,
                        Spn = blockIDCounter++
                    });

                    parmList.Add(new Parm()
                    {
                        DefaultValue = 0x02,
                        HighLimit = 2,
                        LowLimit = 0,
                        DataType = DataTypes.UInt16,
                        Spn = blockIDCounter++
                    });
                }
            }

            // From here on, each run begins with one header entry at the base Spn whose HighLimit
            // equals the run's count, then repeats a fixed group count times. Here the header is
            // 2000 (0 to 42), followed by 42 groups of six, Spn 2001 to 2252. Group k starts at
            // 2001 + 6k, so the fourth field of group k = 2 is 2001 + 12 + 3 = 2016.
            int count = 42;
            blockIDCounter = 2000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 3,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                // LowLimit 61440 equals the default 0xF000, so this field's allowed range is the
                // top 4096 values of UInt16, 61440 to 65535.
                parmList.Add(new Parm()
                {
                    DefaultValue = 0xF000,
                    HighLimit = 65535,
                    LowLimit = 61440,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 63,
                    LowLimit = 0x00,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 16,
                    LowLimit = 0x00,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0x00,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                // In every run from 2000 to 20000 except 18000, each group ends with a field
                // limited to 0..10, as this one does.
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0x00,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 3000 (0 to 18), then 18 groups of fourteen, Spn 3001 to 3252. Each group has
            // thirteen full-range fields and a closing 0 to 10 field. Group k covers 3001 + 14k to
            // 3014 + 14k, so the last group, k = 17, is 3239 to 3252.
            count = 18;
            blockIDCounter = 3000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // The 4000 header is the first header with a non-zero default: 0x14, which is 20,
            // equal to its HighLimit. It is followed by 20 pairs, Spn 4001 to 4040, each a
            // full-range field and then a 0 to 10 field.
            count = 20;
            blockIDCounter = 4000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x14,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Same shape as the 3000 run: header 5000 (0 to 18), then 18 groups of fourteen, Spn
            // 5001 to 5252. Each group has thirteen full-range fields and a closing 0 to 10 field.
            count = 18;
            blockIDCounter = 5000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 6000 (0 to 51), then 51 groups of five, Spn 6001 to 6255: four full-range
            // fields and a 0 to 10 field. With 256 entries, this run fits inside the spacing of
            // 1000 between bases, as every run here does, so no two runs share an Spn.
            count = 51;
            blockIDCounter = 6000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 7000 (0 to 63), then 63 groups of four, Spn 7001 to 7252. The third field is
            // limited to 1..127 with default 1, so unlike the fields around it, it cannot hold 0.
            count = 63;
            blockIDCounter = 7000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x01,
                    HighLimit = 127,
                    LowLimit = 1,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 8000 (0 to 127), then 127 pairs, Spn 8001 to 8254: a full-range field
            // followed by a 0 to 10 field. Pair k sits at 8001 + 2k and 8002 + 2k.
            count = 127;
            blockIDCounter = 8000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });                
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 9000 (0 to 23), then 23 groups of eleven, Spn 9001 to 9253. Within a group,
            // field four defaults to 0x03E8 (1000), field eight to 0x07D0 (2000) and field nine to
            // 0xFFFF (65535). Field seven is limited to 0..2 and field eleven to 0..10.
            count = 23;
            blockIDCounter = 9000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x03E8,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 2,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x07D0,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0xFFFF,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 10000 (0 to 36), then 36 groups of seven, Spn 10001 to 10252. Field three
            // repeats the 61440 to 65535 range from the 2000 run. Fields two, four and five are
            // limited to 0..2, 0..63 and 0..16.
            count = 36;
            blockIDCounter = 10000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 2,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0xF000,
                    HighLimit = 65535,
                    LowLimit = 61440,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 63,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 16,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 11000 (0 to 85), then 85 groups of three, Spn 11001 to 11255: two full-range
            // fields and a 0 to 10 field.
            count = 85;
            blockIDCounter = 11000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Same pair shape as the 8000 run: header 12000 (0 to 127), then 127 pairs, Spn 12001
            // to 12254.
            count = 127;
            blockIDCounter = 12000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 13000 (0 to 63), then 63 groups of four, Spn 13001 to 13252. The third field
            // defaults to 1 within 0..5.
            count = 63;
            blockIDCounter = 13000;             
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x01,
                    HighLimit = 5,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Same layout as the 13000 run, Spn 14000 to 14252, except that the third field is
            // limited to 6..11 with default 6, so zero is out of range there.
            count = 63;
            blockIDCounter = 14000;
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x06,
                    HighLimit = 11,
                    LowLimit = 6,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 15000 (0 to 63), then 63 groups of three full-range fields and a 0 to 10
            // field, Spn 15001 to 15252.
            count = 63;
            blockIDCounter = 15000;                
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 16000 (0 to 51), then 51 groups of four full-range fields and a 0 to 10
            // field, Spn 16001 to 16255.
            count = 51;
            blockIDCounter = 16000;                
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 17000 (0 to 51), then 51 groups of five, Spn 17001 to 17255. Fields three and
            // four are limited to 0..6 and 0..1.
            count = 51;
            blockIDCounter = 17000;                
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 6,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 1,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Header 18000 defaults to 0x3C (60) within 0..252. It is followed by 252 single
            // full-range entries, Spn 18001 to 18252, with no closing 0 to 10 field.
            count = 252;
            blockIDCounter = 18000;              
            parmList.Add(new Parm()
            {
                DefaultValue = 0x3C,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Same pair shape as the 8000 and 12000 runs: header 19000 (0 to 127), then 127 pairs,
            // Spn 19001 to 19254.
            count = 127;
            blockIDCounter = 19000;              
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }            

            // Header 20000 (0 to 63), then 63 groups of three full-range fields and a 0 to 10
            // field, Spn 20001 to 20252. This is the last run, so the highest Control Spn outside
            // the fixed 5203xx entries is 20252.
            count = 63;
            blockIDCounter = 20000;              
            parmList.Add(new Parm()
            {
                DefaultValue = 0x00,
                HighLimit = count,
                LowLimit = 0,
                DataType = DataTypes.UInt16,
                Spn = blockIDCounter++
            });
            for (int i = 0; i < count; i++)
            {
                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 65535,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });

                parmList.Add(new Parm()
                {
                    DefaultValue = 0x00,
                    HighLimit = 10,
                    LowLimit = 0,
                    DataType = DataTypes.UInt16,
                    Spn = blockIDCounter++
                });
            }

            // Names are filled the same way as Monitor's, and they too are set before the
            // listeners are attached. SerializeToFile recomputes them again before every save.
            Control = parmList.ToArray();
            foreach (Parm parm in Control)
            {
                parm.Name = ((SPN)parm.Spn).ToDescriptionString();
            }

            #endregion



            #region Custom Text

            // Custom text entries start with an empty DefaultValue and with X and Y at -1. They
            // are grouped in runs whose BlockIDs begin at multiples of 256. Each run sits in its
            // own brace block, so config_Ct and tempIDCounter can be declared again per run.
            List<CusTxt> cusTxts = new List<CusTxt>();
            {
                // First run: seven entries, BlockID 0 to 6.
                int config_Ct = 7;
                UInt32 tempIDCounter = 0;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                         DefaultValue = "",
                         X = -1,
                         Y = -1,
                         BlockID = tempIDCounter++
                    });
                }
            }
            {
                // Six entries, BlockID 256 to 261.
                int config_Ct = 6;
                UInt32 tempIDCounter = 256;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                         DefaultValue = "",
                         X = -1,
                         Y = -1,
                         BlockID = tempIDCounter++
                    });
                }
            }
            {
                // 42 entries, BlockID 512 to 553.
                int config_Ct = 42;
                UInt32 tempIDCounter = 512;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                // This run starts at 2816 but is added before the 768 run, so the array is not in
                // BlockID order. DeserializeFromFile matches entries by BlockID, so order affects
                // only the sequence in the written XML.
                int config_Ct = 9;
                UInt32 tempIDCounter = 2816;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 18;
                UInt32 tempIDCounter = 768;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 20;
                UInt32 tempIDCounter = 1024;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 18;
                UInt32 tempIDCounter = 1280;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 51;
                UInt32 tempIDCounter = 1536;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 63;
                UInt32 tempIDCounter = 1792;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                // 127 entries, BlockID 2048 to 2174. Even this largest count leaves 129 of the
                // slot's 256 IDs unused before the next base.
                int config_Ct = 127;
                UInt32 tempIDCounter = 2048;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 23;
                UInt32 tempIDCounter = 2304;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 36;
                UInt32 tempIDCounter = 2560;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 85;
                UInt32 tempIDCounter = 3072;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 127;
                UInt32 tempIDCounter = 3328;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 63;
                UInt32 tempIDCounter = 3584;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 63;
                UInt32 tempIDCounter = 3840;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 63;
                UInt32 tempIDCounter = 4096;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 51;
                UInt32 tempIDCounter = 4352;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 51;
                UInt32 tempIDCounter = 4608;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 63;
                UInt32 tempIDCounter = 4864;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 127;
                UInt32 tempIDCounter = 5120;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }
            {
                int config_Ct = 63;
                UInt32 tempIDCounter = 5376;

                for (int i = 0; i < config_Ct; i++)
                {
                    cusTxts.Add(new CusTxt()
                    {
                        DefaultValue = "",
                        X = -1,
                        Y = -1,
                        BlockID = tempIDCounter++
                    });
                }
            }

            // The finished array holds 1,176 entries. Each keeps X = -1 and Y = -1 until a loaded
            // file supplies a position for its BlockID.
            CustomTxt = cusTxts.ToArray();
            #endregion



            #region MacroPinTxt

            // 21 groups of twelve pin labels, six inputs then six outputs, with consecutive
            // BlockIDs from 4864. Group k covers 4864 + 12k to 4875 + 12k, so the last group, k =
            // 20, is 5104 to 5115, and the array holds 252 entries.
            List<PinText> PinTxts = new List<PinText>();

            {
                int config_Ct = 21;
                UInt32 tempIDCounter = 4864;


                for (int i = 0; i < config_Ct; i++)
                {
                    // The labels are only defaults. DeserializeFromFile replaces DefaultValue for
                    // any BlockID that the file contains.
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "In 1",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "In 2",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "In 3",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "In 4",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "In 5",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "In 6",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "Out 1",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "Out 2",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "Out 3",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "Out 4",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "Out 5",
                        BlockID = tempIDCounter++
                    });
                    PinTxts.Add(new PinText()
                    {
                        DefaultValue = "Out 6",
                        BlockID = tempIDCounter++
                    });
                }
            }
            

            // Labels are not recomputed later the way Parm names are; whatever the file supplies
            // replaces them.
            MacroPinTxt = PinTxts.ToArray();
            #endregion

            // A fresh project gets an empty list rather than null, so comment boxes can be added
            // at once. Loading replaces it with the file's list.
            CommentBoxes = new List<CommentBox>();

            // Built only when absent, with Baud 250 and SA 128. On a reload, the existing object
            // is kept here and then overwritten by the file's J1939Data.
            if (J1939Data == null)
                this.J1939Data = new J1939Data()
                {
                    J1939Info = new J1939Info()
                    {
                        Baud = 250,
                        SA = 128
                    }
                };

            // An empty array, then an observable copy of it. The two do not share storage, so
            // later changes to one are not seen in the other.
            ProprietaryFaults = new ProprietaryFault[0];
            ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>(ProprietaryFaults);

            // Listeners are attached only after every section is built, so the default assignments
            // above cannot mark a fresh project as changed. If an earlier AddChangeListeners
            // already subscribed the project, setting properties above may have set
            // ProjectChanged, and the next line clears it.
            AddChangeListeners();
            ProjectChanged = false;
            
            // Subscribers are told to reload from the new defaults before the trace message is
            // written.
            ProjectRefresh();
            Log.Trace("New project created");
        }

        /// <summary>
        /// Loading rebuilds the defaults and overlays file values, so the in-memory project always
        /// holds the full default key set whatever the file contains. Sections not stored under a
        /// key, such as General, CommentBoxes and J1939Data, are replaced wholesale instead.
        /// </summary>
        public override void DeserializeFromFile(string fileLocation)
        {

            // suspend change detection and reload from file
            this.PropertyChanged -= this.OnProjectPropertyChanged;
            // This call comes after the unsubscribe above. It calls AddChangeListeners itself, so
            // the project handler is attached again before the file is read. ProjectChanged is
            // therefore cleared again after the merge.
            this.CreateNewProject();

            // The stream from GetDecryptorStream is read as text. Disposing the reader at the end
            // of the using block also disposes that stream.
            using (var reader = new StreamReader(GetDecryptorStream(fileLocation)))
            {

                // The root name "Impulse" must match the one in SerializeToFile. XmlSerializer
                // rejects a document whose root element differs.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Ecdr0506aProject), new XmlRootAttribute("Impulse"));
                // The file is read into a separate instance, built by XmlSerializer through the
                // default constructor without CreateNewProject, so its arrays hold only what the
                // file had. Selected values are copied from it into this project below.
                var project = serializer.Deserialize(reader) as Ecdr0506aProject;

                // Security is copied first so that PasswordEntered compares against the file's
                // value.
                Security = project.Security;     
                
                // The prompt appears only when Security is non-empty. If it returns false, the
                // method leaves before any other section is copied. The project then keeps the
                // fresh defaults with the file's Security, ProjectFile is not set, and
                // ProjectRefreshed is not raised from here.
                if (!string.IsNullOrEmpty(Security) && !PasswordEntered())
                    return;
                
                // Version, Description, General and the two service-tool collections are taken
                // from the file as whole objects, replacing the defaults.
                this.Version = project.Version;
                this.Description = project.Description;
                this.General = project.General;
                RetainST = project.RetainST;
                MonitorST = project.MonitorST;

                // A ModuleType of exactly "ECDR-0506A" is relabelled with the "-001" form that
                // CreateNewProject uses; any other value is kept unchanged.
                if (this.General.Info.ModuleType == "ECDR-0506A")
                    this.General.Info.ModuleType = "ECDR-0506A-001";
                // A file without a Monitor element gives null here, which is treated as an empty
                // array so the defaults stand.
                var valXMLMon = project.Monitor ?? new Parm[0]; 
                
                foreach (var item in valXMLMon)
                {
                    // Each file entry is matched to the first default with the same Spn. Entries
                    // whose Spn is not in the defaults find nothing and are dropped, and defaults
                    // missing from the file keep their built-in values.
                    var val = Monitor.FirstOrDefault(p => p.Spn == item.Spn);
                    if (val != null)
                    {
                        if (item.Spn == val.Spn)
                        {
                            // Only DefaultValue, HighLimit and LowLimit are copied; Name and
                            // DataType keep their defaults. For example, a file entry for Spn
                            // 520336 with HighLimit 65535 replaces the built-in 255.
                            val.DefaultValue = item.DefaultValue;
                            val.HighLimit = item.HighLimit;
                            val.LowLimit = item.LowLimit;
                        }
                    }
                }
                // Control is merged the same way. A file entry for Spn 2001 updates the default
                // entry 2001, while one for Spn 2300 matches nothing, since the 2000 run ends at
                // 2252, and is ignored.
                var valXMLCnt = project.Control ?? new Parm[0]; 
                
                foreach (var item in valXMLCnt)
                {
                    var val = Control.FirstOrDefault(p => p.Spn == item.Spn);
                    if (val != null)
                    {
                        if (item.Spn == val.Spn)
                        {
                            val.DefaultValue = item.DefaultValue;
                            val.HighLimit = item.HighLimit;
                            val.LowLimit = item.LowLimit;
                        }
                    }
                }

                // Custom text is merged by BlockID and also takes X and Y from the file. The
                // MacroPinTxt merge sits inside this check, so a file without CustomTxt keeps the
                // default pin labels even if it contains MacroPinTxt.
                if (project.CustomTxt != null)
                {
                    var valXMLCst = project.CustomTxt;
                    
                    foreach (var item in valXMLCst)
                    {
                        var val = CustomTxt.FirstOrDefault(p => p.BlockID == item.BlockID);
                        if (val != null)
                        {
                            if (item.BlockID == val.BlockID)
                            {
                                val.DefaultValue = item.DefaultValue;
                                // BlockID is written back with the same value it was matched on,
                                // so it does not change.
                                val.BlockID = item.BlockID;
                                val.X = item.X;
                                val.Y = item.Y;
                            }
                        }
                    }
                    if (project.MacroPinTxt != null)
                    {
                        var valXMLMac = project.MacroPinTxt;
                        
                        foreach (var item in valXMLMac)
                        {
                            // Pin labels are matched only within MacroPinTxt, so BlockID 4864 here
                            // never picks up the CustomTxt entry with the same number.
                            var val = MacroPinTxt.FirstOrDefault(p => p.BlockID == item.BlockID);
                            if (val != null)
                            {
                                if (item.BlockID == val.BlockID)
                                {
                                    val.DefaultValue = item.DefaultValue;
                                    val.BlockID = item.BlockID;
                                }
                            }
                        }
                    }
                }
                // Comment boxes and J1939 settings replace the defaults wholesale, with no merge.
                // Whatever the file held becomes the project's value.
                this.CommentBoxes = project.CommentBoxes;
                this.J1939Data = project.J1939Data;

                // Faults come from the file only when the element is present. Otherwise, the empty
                // array from CreateNewProject remains.
                if (project.ProprietaryFaults != null)
                    this.ProprietaryFaults = project.ProprietaryFaults;

                // The observable copy is rebuilt through the field rather than the property, so no
                // PropertyChanged for ProprietaryFaults_OC is raised here.
                this._ProprietaryFaults_OC = new ObservableCollection<ProprietaryFault>(this.ProprietaryFaults);
            }
            // ProjectFile's own change is excluded in OnProjectPropertyChanged. Clearing
            // ProjectChanged right after also discards any flag set by the assignments made during
            // the merge.
            this.ProjectFile = fileLocation;
            this.ProjectChanged = false;

            // re-subscribe to property change events
            AddChangeListeners();
            // The event is raised directly rather than through ProjectRefresh, with the same null
            // arguments. It runs after the listeners are attached, so subscribers see a fully
            // loaded project.
            this.ProjectRefreshed(null, null);
            Log.Trace("Project {0} successfully deserialized from {1}", General.Info.ProjectName, ProjectFile);
        }

        // The prompt loops until the project's password is entered; false when the user cancels.
        private bool PasswordEntered()
        {
            // Each pass shows a new SecurityPopup modally. Only a true dialog result is examined;
            // any other result, or a wrong answer, starts another pass.
            bool user = true;
            while (user)
            {
                SecurityPopup SP = new SecurityPopup();
                if (SP.ShowDialog() == true)
                {
                    // A cancel request is checked before any typed answer. It shows the message
                    // and reports false.
                    if (SP.CancelRequest)
                    {
                        MessageBox.Show("File not opened", String.Empty, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    else if (SP.AnswerEntered)
                    {
                        // A plain string equality test against the stored Security, so case and
                        // spacing must match exactly.
                        if (Security == SP.Answer)
                        {
                            user = false;
                            break;
                        }
                    }
                }
            }
            // Reached only through the break after a matching answer.
            return true;
        }

        /// <summary>
        /// Refreshes derived names, pulls live data from other services, writes this object as
        /// "Impulse"-rooted XML through the encryptor stream, and then clears ProjectChanged. Every
        /// step that copies data into the project must run before Serialize, or the file will not
        /// contain it.
        /// </summary>
        public override void SerializeToFile(string fileLocation)
        {
            // Serialize the project to file location

            foreach (var item in Control)
            {
                // Control names are recomputed from Spn before writing, so the file carries names
                // derived from the current SPN values. Monitor names are not recomputed here.
                item.Name = ((SPN)item.Spn).ToDescriptionString();
            }


            // Both the service tool and the diagram view model are resolved from the global
            // ServiceLocator, and GetInstance throws if a type cannot be resolved.
            var ecdrServiceTool = ServiceLocator.Current.GetInstance<Ecdr0506aServiceTool>();
            // Assigning the public fields RetainST and MonitorST raises no change notification, so
            // these steps alone do not set ProjectChanged.
            this.RetainST = ecdrServiceTool.Retain;
            this.MonitorST = ecdrServiceTool.Monitor;

            var drawingManager = ServiceLocator.Current.GetInstance<RadDiagramViewModel>();
            // Called before the serializer runs, so whatever these calls store into the project
            // appears in the output.
            drawingManager.SaveCustomText_and_Position();
            drawingManager.SetBlockCount();

            // Disposing the writer at the end of the using block flushes the XML and closes the
            // encryptor stream.
            using (StreamWriter writer = new StreamWriter(GetEncryptorStream(fileLocation)))
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Ecdr0506aProject), new XmlRootAttribute("Impulse"));
                serializer.Serialize(writer, this);
            }

            // Cleared only after the using block completes. If writing throws, ProjectChanged
            // keeps its previous value.
            ProjectChanged = false;
            Log.Trace("Project successfully saved to file");
        }

        /// <summary>
        /// Lets callers make subscribers reload. It passes a null sender and null args, so handlers
        /// cannot rely on them.
        /// </summary>
        public void ProjectRefresh()
        {
            this.ProjectRefreshed(null, null);
        }

        /// <summary>
        /// Subscribes OnProjectPropertyChanged to the project and to each item of Control,
        /// CustomTxt, MacroPinTxt, Monitor and ProprietaryFaults, so an edit to any of those items
        /// sets ProjectChanged. Items in arrays replaced later are tracked only after this runs
        /// again. Items in CommentBoxes, J1939Data and ProprietaryFaults_OC are never subscribed
        /// here.
        /// </summary>
        private void AddChangeListeners()
        {
            // add change event listener
            PropertyChanged += this.OnProjectPropertyChanged;

            // update change event listeners
            if (this.Control != null)
                foreach (var item in this.Control)
                    if (item != null)
                        item.PropertyChanged += this.OnProjectPropertyChanged;

            // Custom text items are subscribed like Control items, skipping null entries.
            if (this.CustomTxt != null)
                foreach (var item in this.CustomTxt)
                    if (item != null)
                        item.PropertyChanged += this.OnProjectPropertyChanged;

            if (this.MacroPinTxt != null)
                foreach (var item in this.MacroPinTxt)
                    if (item != null)
                        item.PropertyChanged += this.OnProjectPropertyChanged;

            // Monitor items are subscribed here even though the Monitor property setter itself
            // raises no notification.
            if (this.Monitor != null)
                foreach (var item in this.Monitor)
                    item.PropertyChanged += this.OnProjectPropertyChanged;

            if (this.ProprietaryFaults != null)
                foreach (var item in this.ProprietaryFaults)
                    item.PropertyChanged += this.OnProjectPropertyChanged;
        }

        /// <summary>
        /// One handler serves the project and all subscribed items. It ignores the sender and looks
        /// only at PropertyName. If the ProjectChanged setter raises PropertyChanged, the exclusion
        /// keeps this handler from reacting to its own assignment.
        /// </summary>
        private void OnProjectPropertyChanged(Object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // ProjectChanged and ProjectFile properties signal project is changed, or project is saved, respectively
            if (propertyChangedEventArgs.PropertyName != "ProjectChanged" &&
                propertyChangedEventArgs.PropertyName != "ProjectFile")
            {
                // Any other property name, whether from the project itself or from a subscribed
                // item, sets the flag.
                ProjectChanged = true;
            }
        }
    }
}
