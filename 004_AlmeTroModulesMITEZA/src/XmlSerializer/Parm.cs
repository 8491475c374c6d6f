/*
 * Maps one signal bit to a function, a switch and its position, an inversion flag and a custom
 * colour, all as XML attributes. Each setter hands its value to SetProperty with the property
 * name. Values are plain uints, so nothing here limits them to the ranges of the enum lists.
 */
using System;
using DmcLib.Events;

namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    [Serializable]
    public class Parm : NotifyPropertyChanged
    {
        private uint _Bit;
        private uint _Function;
        private uint _SwitchNumber;
        private uint _Position;
        private bool _Invert;
        private uint _CustomColor;
        [System.Xml.Serialization.XmlAttribute("Bit")]
        public uint Bit
        {
            get { return _Bit; }
            set { SetProperty(ref _Bit, value, "Bit"); }
        }
        [System.Xml.Serialization.XmlAttribute("Function")]
        public uint Function
        {
            get { return _Function; }
            set { SetProperty(ref _Function, value, "Function"); }
        }
        [System.Xml.Serialization.XmlAttribute("SwitchNumber")]
        public uint SwitchNumber
        {
            get { return _SwitchNumber; }
            set { SetProperty(ref _SwitchNumber, value, "SwitchNumber"); }
        }
        /// <summary>
        /// The attribute is written as SwitchPosition even though the property is Position.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("SwitchPosition")]
        public uint Position
        {
            get { return _Position; }
            set { SetProperty(ref _Position, value, "Position"); }
        }
        /// <summary>
        /// With no name given, the attribute takes the property name, Invert.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute()]
        public bool Invert
        {
            get { return _Invert; }
            set { SetProperty(ref _Invert, value, "Invert"); }
        }
        [System.Xml.Serialization.XmlAttribute("CustomColor")]
        public uint CustomColor
        {
            get { return _CustomColor; }
            set { SetProperty(ref _CustomColor, value, "CustomColor"); }
        }
    }//end of CLASS Parm
}
