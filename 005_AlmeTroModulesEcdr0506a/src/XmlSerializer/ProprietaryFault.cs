/*
 * Pairs a numeric fault code with its description text for XmlSerializer. Both are written as XML
 * attributes named after the properties, and both setters go through SetProperty.
 */
using DmcLib.Events;
using System;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
    /// <summary>
    /// XmlSerializer, The content for the fault block
    /// </summary>
    [Serializable]
    public class ProprietaryFault :  NotifyPropertyChanged
    {
        private uint _Code;
        [XmlAttribute]
        public uint Code
        {
            get { return _Code; }
            set
            {
                SetProperty(ref _Code,value );
            }
        }
        /// <summary>
        /// A null Description is left out of the XML rather than written as empty.
        /// </summary>
        private string _Description;
        [XmlAttribute]
        public string Description
        {
            get { return _Description; }
            set { SetProperty(ref _Description, value); }
        }
    }
}
