/*
 * Holds one button's number as the XML attribute Number; each set goes through SetProperty, which
 * is given the name Number for notification.
 */
using System;
using DmcLib.Events;
namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    [Serializable]
    public class Button : NotifyPropertyChanged
    {
        private int _Number;
        [System.Xml.Serialization.XmlAttribute("Number")]
        public int Number
        {
            get { return _Number; }
            set { SetProperty(ref _Number, value, "Number"); }
        }

    }//end of CLASS Button
}
