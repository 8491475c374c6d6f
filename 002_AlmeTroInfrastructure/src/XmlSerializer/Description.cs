using System;
using System.Xml.Serialization;
using DmcLib.Events;

// Every time ProjectData->Description changes, whether only changes in configuration or new attributes or elements, 
// remember to update the "projectDataSchema.xsd" "msxml3" xml file and 
// update the localization strings stored in "Common/Localization/AlmeTro.resx"

namespace AlmeTro.Infrastructure.XmlSerializer
{
    [Serializable]
    public class Description : NotifyPropertyChanged
    {
        private string _Info;
        [XmlAttribute("info")]
        public string Info
        {
            get { return _Info; }
            set { SetProperty(ref _Info, value); }
        }

        private string _File;
        [XmlAttribute("file")]
        public string File
        {
            get { return _File; }
            set { SetProperty(ref _File, value); }
        }

    }
}
