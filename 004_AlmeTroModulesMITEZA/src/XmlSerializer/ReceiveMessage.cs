/*
 * Describes one received bus message in XML: the identifier, Mask and byte count become
 * attributes, and each setter passes its value to SetProperty with the property name.
 */
using System;
using DmcLib.Events;
using System.Xml;
using System.Xml.Serialization;
namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    [Serializable]
    public class ReceiveMessage : NotifyPropertyChanged
    {
        private decimal _ID;
        private decimal _Mask;
        private uint _Bytes;
        /// <summary>
        /// The identifier is written under the attribute name CANID, not ID, so files use CANID
        /// while notifications still use ID.
        /// </summary>
        [XmlAttribute("CANID")]
        public decimal ID
        {
            get { return _ID; }
            set { SetProperty<decimal>(ref _ID, value, "ID"); }
        }

        [XmlAttribute("Mask")]
        public decimal Mask
        {
            get { return _Mask; }
            set { SetProperty<decimal>(ref _Mask, value, "Mask"); }
        }
        [XmlAttribute("Bytes")]
        public uint Bytes
        {
            get { return _Bytes; }
            set { SetProperty<uint>(ref _Bytes, value, "Bytes"); }
        }


    }//end of CLASS ReceiveMessage
}
