using System;
using System.Xml.Serialization;
using DmcLib.Events;

// Every time ProjectData->Description changes, whether only changes in configuration or new attributes or elements,
// remember to update the "projectDataSchema.xsd" "msxml3" xml file and 
// update the localization strings stored in "Common/Localization/AlmeTro.resx"

namespace AlmeTro.Infrastructure.XmlSerializer
{
    [Serializable]
    public class GeneralInfo : NotifyPropertyChanged
    {
        private Info _Info;
        public Info Info
        {
            get { return _Info; }
            set { SetProperty(ref _Info, value); }
        }

    }
}
