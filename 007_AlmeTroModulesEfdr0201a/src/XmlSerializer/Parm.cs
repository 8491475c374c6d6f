/*
 * Describes one parameter definition as attributes of a Parm element: its SPN number, optional
 * name, data type code, limits and default value. Each is set through SetProperty, so the owning
 * project can observe edits.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using DmcLib.Events;
using AlmeTro.Modules.Efdr0201a.Enums;

namespace AlmeTro.Modules.Efdr0201a.XmlSerializer
{
    /// <summary>
    /// Lets serializer know this class is serializable.
    /// </summary>
    [Serializable]
    public class Parm : NotifyPropertyChanged
    {


        /// <summary>
        /// Written as the SPN attribute; it holds one of the SPN enum numbers and is a uint,
        /// matching that enum's underlying type.
        /// </summary>
        private uint _Spn;
        private string _Name;
        private byte _DataType;
        /// <summary>
        /// Limits and default are decimal; the default project uses whole numbers, such as 61440 to
        /// 65535 for a PGN entry.
        /// </summary>
        private decimal _LowLimit;
        private decimal _HighLimit;
        private decimal _DefaultValue;

        [XmlAttribute("SPN")]
        public uint Spn
        {
            get { return _Spn; }
            set
            {
                SetProperty(ref _Spn, value);
            }
        }

        /// <summary>
        /// The default project never sets this, so it stays null and is left out of the XML.
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return _Name; }
            set
            {
                SetProperty(ref _Name, value);
            }
        }

        [XmlAttribute]
        public byte DataType
        {
            get { return _DataType; }
            set
            {
                SetProperty(ref _DataType, value);
            }
        }

        [XmlAttribute]
        public decimal LowLimit
        {
            get { return _LowLimit; }
            set
            {
                SetProperty(ref _LowLimit, value);
            }
        }

        [XmlAttribute]
        public decimal HighLimit
        {
            get { return _HighLimit; }
            set { SetProperty(ref _HighLimit, value); }
        }

        [XmlAttribute]
        public decimal DefaultValue
        {
            get { return _DefaultValue; }
            set
            {
                
                SetProperty(ref _DefaultValue, value);
            }
        }


    }
}
