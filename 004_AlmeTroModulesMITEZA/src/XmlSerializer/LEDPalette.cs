/*
 * Holds one LED colour entry, keyed by switch and switch position, and serialises to XML as three
 * attributes. Every setter goes through SetProperty from the NotifyPropertyChanged base.
 */
using System.Xml.Serialization;

using DmcLib.Events;

namespace AlmeTro.Modules.MITEZA.XmlSerializer
{
    [System.Serializable]
    public class LEDPalette : NotifyPropertyChanged
    {
        #region Private Variables

        private uint _Switch;
        private uint _Position;
        private int _Color;

        #endregion
        #region Public Properties

        
        /// <summary>
        /// The XML attribute names are fixed here, so renaming a property still reads existing
        /// files.
        /// </summary>
        [XmlAttribute("Switch")]
        public uint Switch
        {
            get { return _Switch; }
            set { SetProperty(ref _Switch, value); }
        }

        [XmlAttribute("Position")]
        public uint Position
        {
            get { return _Position; }
            set { SetProperty(ref _Position, value); }
        }


        [XmlAttribute("Color")]
        public int Color
        {
            get { return _Color; }
            set { SetProperty(ref _Color, value); }
        }

        #endregion
    }
}
