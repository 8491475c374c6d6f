/*
 * Defines PinText, a block identifier with a default value mapped to XML attributes, and
 * Ecdr0506aServiceTool, a service tool project holding Retain and Monitor block lists, proprietary
 * faults and J1939 data. The service tool takes its J1939 data, and when saving also its
 * proprietary faults, from the Ecdr0506aProject instance obtained from the service locator. It
 * then writes itself as XML with an Impulse root through the base class's encrypting stream.
 * CreateNewServiceTool and DeleteServiceTool set up and tear down the project's content.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using DmcLib.Events;
using DmcLib.Logging;
using AlmeTro.Infrastructure.XmlSerializer;
using Microsoft.Practices.ServiceLocation;
using System.Xml.Serialization;
using System.IO;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{

    [Serializable]
    public class PinText : NotifyPropertyChanged
    {
        #region BlockID

        private uint _BlockID;

        /// <summary>
        /// Written as the BLOCK_ID attribute of the element, not as a child element.
        /// </summary>
        [XmlAttribute("BLOCK_ID")]
        public uint BlockID
        {
            get { return _BlockID; }
            set { SetProperty(ref _BlockID, value); }
        }
        #endregion

        #region DefaultValue

        private string _DefaultValue;

        [XmlAttribute]
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { SetProperty(ref _DefaultValue, value); }
        }
        #endregion

    }

    [Serializable]
    [Export]
    public class Ecdr0506aServiceTool : ProjectData
    {
        #region Retain

        private ObservableCollection<STBlock> _Retain;

        [XmlArray("Retain")]
        [XmlArrayItem("Block")]
        public ObservableCollection<STBlock> Retain
        {
            get { return _Retain; }
            set { SetProperty(ref _Retain, value); }
        }
        #endregion

        #region Monitor

        private ObservableCollection<STBlock> _Monitor;

        [XmlArray("Monitor")]
        [XmlArrayItem("Block")]
        public ObservableCollection<STBlock> Monitor
        {
            get { return _Monitor; }
            set { SetProperty(ref _Monitor, value); }
        }
        #endregion

        #region ProprietaryFaults

        /// <summary>
        /// A plain array, so replacing single entries raises no notification; only assigning a
        /// whole new array goes through SetProperty.
        /// </summary>
        private ProprietaryFault[] _ProprietaryFaults;

        [XmlArray("ProprietaryFaults")]
        [XmlArrayItem("SPN")]
        public ProprietaryFault[] ProprietaryFaults
        {
            get { return _ProprietaryFaults; }
            set { SetProperty(ref _ProprietaryFaults, value); }
        }
        #endregion

        #region J1939Data

        private J1939Data _J1939Data;

        [XmlElement("J1939Data")]
        public J1939Data J1939Data
        {
            get { return _J1939Data; }
            set { SetProperty(ref _J1939Data, value); }
        }

        #endregion

        #region ProjectFile

        private string _ProjectFile;

        [XmlIgnore]
        public string ProjectFile
        {
            get { return _ProjectFile; }
            set { SetProperty(ref _ProjectFile, value); }
        }
        #endregion

        public event ProjectRefreshHandler ProjectRefreshed = delegate { };

        /// <summary>
        /// Leaves J1939Data and ProprietaryFaults as they were; they are filled from the main
        /// project when saving.
        /// </summary>
        public void CreateNewServiceTool()
        {
            General = new GeneralInfo
            {
                Info = new Info
                {
                    ModuleType = "ECDR-0506A-ST",
                    ProjectName = "New Service Tool",
                }
            };
            Description = new Description
            {
                File = string.Empty,
                Info = string.Empty,
            };

            Retain = new ObservableCollection<STBlock>();
            Monitor = new ObservableCollection<STBlock>();

            Log.Trace("New Service Tool created");
        }

        public void DeleteServiceTool()
        {
            General = null;
            ProjectFile = null;
            Description = null;
            J1939Data = null;
            ProprietaryFaults = null;
            // Clear needs Retain and Monitor to be non-null, so the tool must have been created
            // before it is deleted; unlike the other members, these lists are emptied and keep the
            // same list objects.
            Retain.Clear();
            Monitor.Clear();

            Log.Trace("New Service Tool deleted");
        }

        public override void DeserializeFromFile(string fileLocation)
        {
            // The fileLocation argument is not read; J1939Data is taken from the located project
            // instead of being loaded from the file.
            var project = ServiceLocator.Current.GetInstance<Ecdr0506aProject>();
            J1939Data = project.J1939Data;
            
        }

        public override void SerializeToFile(string fileLocation)
        {
            var project = ServiceLocator.Current.GetInstance<Ecdr0506aProject>();

            // Refreshes the shared parts from the main project just before writing, so the file
            // carries its current J1939 data and faults.
            J1939Data = project.J1939Data;
            ProprietaryFaults = project.ProprietaryFaults;

            using (var writer = new StreamWriter(GetEncryptorStream(fileLocation)))
            {
                // Uses the same Impulse root as the macro files; ProjectFile stays out of the
                // output because of XmlIgnore.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Ecdr0506aServiceTool),new XmlRootAttribute("Impulse"));
                serializer.Serialize(writer, this);
            }
            Log.Trace("Service Tool successfully saved to file");
        }

    }
}
