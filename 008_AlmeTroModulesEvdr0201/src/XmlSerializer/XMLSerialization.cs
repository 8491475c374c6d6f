/*
 * Two XML-serializable data classes: one describes a configurable parameter by SPN code, name,
 * data type, limits and default, and the other pairs a proprietary fault code with its text. Every
 * property is written as an XML attribute, and each setter hands its backing field, the new value
 * and the property name to the inherited SetProperty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Serialization;
using AlmeTro.Modules.Evdr0201.Enums;
using DmcLib.Events;
using AlmeTro.Modules.Evdr0201.Firmware;
using NLog;

namespace AlmeTro.Modules.Evdr0201.XmlSerializer
{
    /// <summary>
    /// XmlSerializer ignores Serializable; it relies on the implicit public parameterless
    /// constructor and on the public read-write properties.
    /// </summary>
    [Serializable]
    public class Parm : NotifyPropertyChanged
    {
        /// <summary>
        /// The XML attribute is spelled SPN, not Spn, so documents must use that name for the code
        /// to be read.
        /// </summary>
        [XmlAttribute("SPN")]
        public uint Spn
        {
            get { return _Spn; }
            set { SetProperty(ref _Spn, value, "Spn"); }
        }

        [XmlAttribute]
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value, "Name"); }
        }

        [XmlAttribute]
        public byte DataType
        {
            get { return _DataType; }
            set { SetProperty(ref _DataType, value, "DataType"); }
        }

        /// <summary>
        /// XmlSerializer writes and reads decimal values as culture-invariant text, so a decimal
        /// point is always a period in the XML.
        /// </summary>
        [XmlAttribute]
        public decimal LowLimit
        {
            get { return _LowLimit; }
            set { SetProperty(ref _LowLimit, value, "LowLimit"); }
        }

        [XmlAttribute]
        public decimal HighLimit
        {
            get { return _HighLimit; }
            set { SetProperty(ref _HighLimit, value, "HighLimit"); }
        }

        [XmlAttribute]
        public decimal DefaultValue
        {
            get { return _DefaultValue; }
            set { SetProperty(ref _DefaultValue, value, "DefaultValue"); }
        }

        /// <summary>
        /// An element that omits an attribute leaves its field at the default, so Name is null and
        /// the numbers are 0.
        /// </summary>
        private uint _Spn;
        private string _Name;
        private byte _DataType;
        private decimal _LowLimit;
        private decimal _HighLimit;
        private decimal _DefaultValue;
    }

    [Serializable]
    public class ProprietaryFault : NotifyPropertyChanged
    {
        [XmlAttribute]
        public uint Code
        {
            get { return _Code; }
            set { SetProperty(ref _Code, value, "Code"); }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value, "Description"); }
        }

        /// <summary>
        /// A fault element without a Description attribute leaves Description null.
        /// </summary>
        private uint _Code;
        private string _Description;
    }
}
