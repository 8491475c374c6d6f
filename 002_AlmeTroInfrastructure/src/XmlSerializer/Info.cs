using System;
using System.Xml.Serialization;
using DmcLib.Events;

// Every time ProjectData->Description changes, whether only changes in configuration or new attributes or elements,
// remember to update the "projectDataSchema.xsd" "msxml3" xml file and 
// update the localization strings stored in "Common/Localization/AlmeTro.resx"

namespace AlmeTro.Infrastructure.XmlSerializer
{
    [Serializable]
    public class Info : NotifyPropertyChanged
    {
        private string _ProjectName;
        [XmlAttribute("projectName")]
        public string ProjectName
        {
            get { return _ProjectName; }
            set { SetProperty(ref _ProjectName, value); }
        }

        private string _ModuleType;
        [XmlAttribute("moduleType")]
        public string ModuleType
        {
            get { return _ModuleType; }
            set { SetProperty(ref _ModuleType, value); }
        }

        private int _BusId;
        [XmlAttribute("BusId")]
        public int BusId
        {
            get { return _BusId; }
            set { SetProperty(ref _BusId, value); }
        }

        private string _Hidden;
        [XmlAttribute("hidden")]
        public string Hidden
        {
            get { return _Hidden; }
            set { SetProperty(ref _Hidden, value); }
        }

    }
}
