/*
 * Describes one message the keypad sends, in the form the XML serializer writes and reads. Every
 * value is a public property backed by a private field and stored as an attribute, so a file holds
 * the whole message on one element. Setters go through SetProperty with the property's own name,
 * so bound editors can see each change. Besides the identifier, length, Period and Minimum, it
 * carries a separate power-up message and three on/off flags.
 */
using System;
using DmcLib.Events;
using System.Xml.Serialization;

namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    [Serializable]
    public class TransmitMessage : NotifyPropertyChanged
    {
        /// <summary>
        /// These are backing fields only; XmlSerializer reads and writes the public properties
        /// below, not these private fields.
        /// </summary>
        private decimal _ID;
        private uint _Bytes;
        private uint _Period;
        private uint _Minimum;
        private bool _PowerUpEnabled;
        private decimal _PowerUpID;
        private uint _PowerUpBytes;
        private decimal _PowerUpMessage;
        private bool _DM1StatusMessageEnabled;
        private bool _DynamicAddressingEnabled;
        private bool _VersionStatusMessageEnabled;
        /// <summary>
        /// Stored under CANID rather than ID, so anything reading the XML must use that name, while
        /// notifications still use ID.
        /// </summary>
        [XmlAttribute("CANID")]
        public decimal ID
        {
            get { return _ID; }
            set { SetProperty<decimal>(ref _ID, value, "ID"); }
        }
        [XmlAttribute("Bytes")]
        public uint Bytes
        {
            get { return _Bytes; }
            set { SetProperty<uint>(ref _Bytes, value, "Bytes"); }
        }
        [XmlAttribute("Period")]
        public uint Period
        {
            get { return _Period; }
            set { SetProperty<uint>(ref _Period, value, "Period"); }
        }
        [XmlAttribute("Minimum")]
        public uint Minimum
        {
            get { return _Minimum; }
            set { SetProperty<uint>(ref _Minimum, value, "Minimum"); }
        }
        [XmlAttribute("PowerUpEnabled")]
        public bool PowerUpEnabled
        {
            get { return _PowerUpEnabled; }
            set { SetProperty<bool>(ref _PowerUpEnabled, value, "PowerUpEnabled"); }
        }
        /// <summary>
        /// The attribute name PowerUpCANID differs from both the property name and the notification
        /// name PowerUpID.
        /// </summary>
        [XmlAttribute("PowerUpCANID")]
        public decimal PowerUpID
        {
            get { return _PowerUpID; }
            set { SetProperty<decimal>(ref _PowerUpID, value, "PowerUpID"); }
        }
        [XmlAttribute("PowerUpBytes")]
        public uint PowerUpBytes
        {
            get { return _PowerUpBytes; }
            set { SetProperty<uint>(ref _PowerUpBytes, value, "PowerUpBytes"); }
        }
        /// <summary>
        /// Held as decimal like the identifiers, so a value wider than a uint still round-trips
        /// through the attribute text.
        /// </summary>
        [XmlAttribute("PowerUpMessage")]
        public decimal PowerUpMessage
        {
            get { return _PowerUpMessage; }
            set { SetProperty<decimal>(ref _PowerUpMessage, value, "PowerUpMessage"); }
        }
        [XmlAttribute("DM1StatusMessageEnabled")]
        public bool DM1StatusMessageEnabled
        {
            get { return _DM1StatusMessageEnabled; }
            set { SetProperty<bool>(ref _DM1StatusMessageEnabled, value, "DM1StatusMessageEnabled"); }
        }
        [XmlAttribute("DynamicAddressingEnabled")]
        public bool DynamicAddressingEnabled
        {
            get { return _DynamicAddressingEnabled; }
            set { SetProperty<bool>(ref _DynamicAddressingEnabled, value, "DynamicAddressingEnabled"); }
        }
        [XmlAttribute("VersionStatusMessageEnabled")]
        public bool VersionStatusMessageEnabled
        {
            get { return _VersionStatusMessageEnabled; }
            set { SetProperty<bool>(ref _VersionStatusMessageEnabled, value, "VersionStatusMessageEnabled"); }
        }

    }//end of CLASS TransmitMessage
}
