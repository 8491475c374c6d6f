using System;
using System.Xml.Serialization;
using DmcLib.Events;

// Every time ProjectData->Description changes, whether only changes in configuration or new attributes or elements, 
// remember to update the "projectDataSchema.xsd" "msxml3" xml file and 
// update the localization strings stored in "Common/Localization/AlmeTro.resx"

namespace AlmeTro.Infrastructure.XmlSerializer
{
    [Serializable]
    public class VersionInfo : NotifyPropertyChanged
    {
        private string _Number;
        [XmlAttribute]
        public string Number     // version number
        {
            get { return _Number; }
            set { SetProperty(ref _Number, value); }
        }

        private string _Description;
        [XmlAttribute]
        public string Description    // version description. This is a comment added to the project xml file for easier maintenance purposes
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }

    }
}
