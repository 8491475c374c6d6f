using DmcLib.Events;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    /// <summary>
    /// XmlSerializer, Box block Params.
    /// The content for the data and fault blocks
    /// </summary>
    [Serializable]
    public class Parm : NotifyPropertyChanged
    {
        uint _Spn;
        /// <summary>
        /// Defines the SPN number
        /// </summary>
        [XmlAttribute("SPN")]
        public uint Spn
        {
            get
            { 
                return _Spn; 
            }
            set
            {
                SetProperty(ref _Spn, value);    
            }
        }
        string _Name;
        /// <summary>
        /// Name of Parm
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }
        byte _DataType;
        /// <summary>
        /// Defines the Datatype for parm
        /// </summary>
        [XmlAttribute]
        public byte DataType
        {
            get { return _DataType; }
            set { SetProperty(ref _DataType, value); }
        }
        decimal _LowLimit;
        /// <summary>
        /// Defines the LowLimit (if applicable)
        /// </summary>
        [XmlAttribute]
        public decimal LowLimit
        {
            get
            {
                return _LowLimit;
            }
            set
            {
                SetProperty(ref _LowLimit, value);
            }
        }
        decimal _HighLimit;
        /// <summary>
        /// Defines the HighLimit (if applicable)
        /// </summary>
        [XmlAttribute]
        public decimal HighLimit
        {
            get
            {
                return _HighLimit;
            }
            set
            {
                SetProperty(ref _HighLimit, value);
            }
        }
        decimal _DefaultValue;
        /// <summary>
        /// Defines the default value of the Parm SPN
        /// </summary>
        [XmlAttribute]
        public decimal DefaultValue
        {
            get
            {
                return _DefaultValue;
            }
            set
            {
                SetProperty(ref _DefaultValue, value);
            }
        }
    }
}
