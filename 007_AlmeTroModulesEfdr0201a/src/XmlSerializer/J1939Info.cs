/*
 * Holds the bus settings, written as SA and Baud attributes of the J1939Info element; a new
 * project uses source address 34 and baud 250. Each setter goes through SetProperty from
 * NotifyPropertyChanged.
 */
using System;
using System.Xml.Serialization;
using DmcLib.Events;
using AlmeTro.Modules.Efdr0201a.Enums;

namespace AlmeTro.Modules.Efdr0201a.XmlSerializer
{
    /// <summary>
    /// Lets serializer know this class is serializable.
    /// </summary>
    [Serializable]
    public class J1939Info : NotifyPropertyChanged
    {
        private int _SA;
        private int _Baud;

        [XmlAttribute("SA")]
        public int SA
        {
            get { return _SA; }
            set
            {
                SetProperty(ref _SA, value);
            }
        }

        [XmlAttribute("Baud")]
        public int Baud
        {
            get { return _Baud; }
            set
            {
                SetProperty(ref _Baud, value);
            }
        }
    }
}
