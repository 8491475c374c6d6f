/*
 * Stores the J1939 source address and baud rate, which are serialized as the XML attributes SA and
 * Baud on the J1939Info element. Each setter goes through SetProperty so that changes raise
 * notifications.
 */
using System;
using System.Xml.Serialization;
using DmcLib.Events;

namespace AlmeTro.Modules.Evdr0201.XmlSerializer
{
    [Serializable]
    public class J1939Info : NotifyPropertyChanged
    {
        private Int32 _SA;
        private Int32 _Baud;

        [XmlAttribute("SA")]
        public Int32 SA
        {
            get { return this._SA; }
            set { this.SetProperty(ref this._SA, value, "SA");}
        }
        [XmlAttribute("Baud")]
        public Int32 Baud
        {
            get { return this._Baud; }
            set { this.SetProperty(ref this._Baud, value, "Baud"); }
        }
    }
}
