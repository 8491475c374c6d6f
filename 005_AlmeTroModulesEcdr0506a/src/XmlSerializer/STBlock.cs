/*
 * Describes one SPN entry for XmlSerializer: its number, whether it is included, its name, index,
 * comment and description, and a default value with low and high limits. Each value is stored in a
 * backing field through SetProperty and written as an XML attribute.
 */
using DmcLib.Events;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    /// <summary>
    /// XmlSerializer, Contains the list of SPN supported and their configuration
    /// </summary>
    [Serializable]
    public class STBlock : NotifyPropertyChanged
    {
        private uint _Spn;
        /// <summary>
        /// The attribute is named SPN, not Spn, so XML files must use that spelling.
        /// </summary>
        [XmlAttribute("SPN")]
        public uint Spn
        {
            get { return _Spn; }
            set { SetProperty(ref _Spn, value); }
        }
        private bool _Include;
        /// <summary>
        /// Read and written as the XML text true or false.
        /// </summary>
        [XmlAttribute]
        public bool Include
        {
            get { return _Include; }
            set { SetProperty(ref _Include, value); }
        }
        private string _Name;
        [XmlAttribute]
        public string Name
        {
            get { return _Name; }
            set { SetProperty(ref _Name, value); }
        }        
        private uint _Index;
        [XmlAttribute]
        public uint Index
        {
            get { return _Index; }
            set { SetProperty(ref _Index, value); }
        }
        private string _Comment;
        /// <summary>
        /// Null strings such as this one are omitted from the XML.
        /// </summary>
        [XmlAttribute]
        public string Comment
        {
            get { return _Comment; }
            set { SetProperty(ref _Comment, value); }
        }        
        private string _Description;
        [XmlAttribute]
        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }
        /// <summary>
        /// The setters accept any decimal, and nothing here keeps DefaultValue between LowLimit and
        /// HighLimit. XmlSerializer writes decimals in invariant culture, with a dot as the
        /// separator.
        /// </summary>
        private decimal _DefaultValue;
        [XmlAttribute]
        public decimal DefaultValue
        {
            get { return _DefaultValue; }
            set { SetProperty(ref _DefaultValue, value); }
        }
        private decimal _LowLimit;
        [XmlAttribute]
        public decimal LowLimit
        {
            get { return _LowLimit; }
            set { SetProperty(ref _LowLimit, value); }
        }
        private decimal _HighLimit;
        [XmlAttribute]
        public decimal HighLimit
        {
            get { return _HighLimit; }
            set { SetProperty(ref _HighLimit, value); }
        }
    }
}
