/*
 * Holds the J1939 settings in a form XmlSerializer can read and write. J1939Data wraps one
 * J1939Info, which stores the source address and baud rate as integers. Every setter goes through
 * SetProperty from the NotifyPropertyChanged base.
 */
using DmcLib.Events;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    /// <summary>
    /// XmlSerializer, Contains basic J1939 Interface configuration
    /// </summary>
    [Serializable]
    public class J1939Data : NotifyPropertyChanged
    {
        private J1939Info _J1939Info;
        /// <summary>
        /// This property has no Xml attribute, so it is written as a child element named J1939Info,
        /// and a null value is left out.
        /// </summary>
        public J1939Info J1939Info
        {
            get { return _J1939Info; }
            set { SetProperty(ref _J1939Info, value); }
        }
    }
    /// <summary>
    /// XmlSerializer, The J1939 source address and baud rate
    /// </summary>
    [Serializable]
    public class J1939Info : NotifyPropertyChanged
    {
        private int _SA;
        /// <summary>
        /// Written as the XML attribute SA. Nothing here checks its range.
        /// </summary>
        [XmlAttribute("SA")]
        public int SA
        {
            get { return _SA; }
            set { 
                SetProperty(ref _SA, value); 
            }
        }
        private int _Baud;
        [XmlAttribute("Baud")]
        public int Baud
        {
            get { return _Baud; }
            set { SetProperty(ref _Baud, value); }
        }
    }
}
