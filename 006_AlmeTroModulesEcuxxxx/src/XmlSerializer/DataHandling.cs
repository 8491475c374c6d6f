/*
 * Data classes that XmlSerializer maps to and from XML. CANOpenData wraps one CANopen child
 * element, and CANopen stores each setting as an XML attribute. Every setter goes through the
 * inherited SetProperty.
 */
using DmcLib.Events;
using Microsoft.Practices.ServiceLocation;
using NLog;
using System;
using System.Xml.Serialization;

namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    #region CANopen
    /// <summary>
    /// Serializable concerns runtime serialization; XmlSerializer itself relies on the public
    /// read/write properties and the Xml attributes.
    /// </summary>
    [Serializable]
    public class CANOpenData : NotifyPropertyChanged
    {
        #region Fields
        private CANopen _CANOpen;
        #endregion

        #region Properties
        /// <summary>
        /// Written as a child element named CANopen; a null value leaves the element out of the
        /// output.
        /// </summary>
        [XmlElement("CANopen")]
        public CANopen CANOpen
        {
            get { return _CANOpen; }
            set { SetProperty(ref _CANOpen, value); }    
        }
        #endregion
    }

    [Serializable]
    public class CANopen : NotifyPropertyChanged
    {
        #region Fields
        private int _id;
        private bool _longMessage;
        private bool _shortMessage;
        private bool _CANopenActive;
        private int _heartbeat;
        private int _Baud;
        private int _NodeId;
        private bool _NodeIdFromFlash;
        #endregion

        #region Properties
        /// <summary>
        /// When reading, a missing attribute leaves the property at its default, 0 for ints and
        /// false for bools.
        /// </summary>
        [XmlAttribute("id")]
        public int id
        {
            get { return _id; }
            set { SetProperty(ref _id, value); }
        }
        [XmlAttribute("longMessage")]
        public bool longMessage
        {
            get { return _longMessage; }
            set { SetProperty(ref _longMessage, value); }
        }
        [XmlAttribute("shortMessage")]
        public bool shortMessage
        {
            get { return _shortMessage; }
            set { SetProperty(ref _shortMessage, value); }
        }
        [XmlAttribute("CANopenActive")]
        public bool CANopenActive
        {
            get { return _CANopenActive; }
            set { SetProperty(ref _CANopenActive, value); }
        }
        [XmlAttribute("heartbeat")]
        public int heartbeat
        {
            get { return _heartbeat; }
            set { SetProperty(ref _heartbeat, value); }
        }
        /// <summary>
        /// The XML name differs from the property name, so existing files depend on "baudRate";
        /// renaming the property is harmless, changing the attribute name is not.
        /// </summary>
        [XmlAttribute("baudRate")]
        public int Baud
        {
            get { return _Baud; }
            set { SetProperty(ref _Baud, value); }
        }
        [XmlAttribute("nodeId")]
        public int NodeId
        {
            get { return _NodeId; }
            set { SetProperty(ref _NodeId, value); }
        }
        /// <summary>
        /// Stored as the attribute nodeIdFromFlash next to nodeId; both are read independently.
        /// </summary>
        [XmlAttribute("nodeIdFromFlash")]
        public bool NodeIdFromFlash
        {
            get { return _NodeIdFromFlash; }
            set { SetProperty(ref _NodeIdFromFlash, value); }
        }
        #endregion
    }
    #endregion
}
