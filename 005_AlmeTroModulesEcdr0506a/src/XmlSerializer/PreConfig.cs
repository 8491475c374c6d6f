/*
 * Two data classes carry positioned items to and from XML: a comment box with position, size,
 * colour and a macro identifier, and a custom text item with a block identifier and a position.
 * Each property keeps its value in a private field set through SetProperty, inherited from
 * NotifyPropertyChanged. Each property also carries XmlAttribute, so XmlSerializer writes it as an
 * attribute on the item's element, not as a child element.
 */
using System;
using System.ComponentModel;
using System.Xml;
using System.Xml.Serialization;
using DmcLib.Events;
using AlmeTro.Infrastructure;
using AlmeTro.Modules.Ecdr0506a.CustomDiagramItems;
using AlmeTro.Modules.Ecdr0506a.Enums;
using AlmeTro.Modules.Ecdr0506a.Screens;
using AlmeTro.Modules.Ecdr0506a.Screens.Workspace;
namespace AlmeTro.Modules.Ecdr0506a.XmlSerializer
{
	[Serializable]
    public class CommentBox : NotifyPropertyChanged
    {
        #region Comment Section
        string _DefaultValue; //Comment Section;
        /// <summary>
        /// With no name given, the attribute is written as DefaultValue, the property's own name.
        /// </summary>
        [XmlAttribute]
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { this.SetProperty(ref _DefaultValue, value); }
        }
        double _X;
        /// <summary>
        /// The XML uses X_POS, not the property name, so changing this string changes which
        /// attribute the value is read from and written to.
        /// </summary>
        [XmlAttribute("X_POS")]
        public double X
        {
            get { return _X; }
            set { this.SetProperty(ref _X, value); }
        }
        double _Y;
        [XmlAttribute("Y_POS")]
        public double Y
        {
            get { return _Y; }
            set { this.SetProperty(ref _Y, value); }
        }
        double _Width;
        [XmlAttribute("Width")]
        public double Width
        {
            get { return _Width; }
            set { this.SetProperty(ref _Width, value); }
        }
        double _Height;
        [XmlAttribute("Height")]
        public double Height
        {
            get { return _Height; }
            set { this.SetProperty(ref _Height, value); }
        }

        string _Color;
        [XmlAttribute("Color")]
        public string Color
        {
            get { return _Color; }
            set { this.SetProperty(ref _Color, value); }
        }
        /// <summary>
        /// A 64-bit identifier, written as the MacroID attribute.
        /// </summary>
        long _MacroID;
        [XmlAttribute("MacroID")]
        public long MacroID
        {
            get { return _MacroID; }
            set { this.SetProperty(ref _MacroID, value); }
        }
        #endregion
    }
    [Serializable]
    public class CusTxt : NotifyPropertyChanged
    {
        /// <summary>
        /// The type is unsigned, so a negative number in the BLOCK_ID attribute fails
        /// deserialization.
        /// </summary>
        uint _BlockID; //Custom Text Section;
        [XmlAttribute("BLOCK_ID")]
        public uint BlockID
        {
            get { return _BlockID; }
            set { this.SetProperty(ref _BlockID, value); }
        }

        string _DefaultValue;
        [XmlAttribute]
        public string DefaultValue
        {
            get { return _DefaultValue; }
            set { this.SetProperty(ref _DefaultValue, value); }
        }

        /// <summary>
        /// CommentBox uses double here, but decimal holds base-10 values such as 0.1 exactly.
        /// </summary>
        decimal _X;
        [XmlAttribute("X_POS")]
        public decimal X
        {
            get { return _X; }
            set { this.SetProperty(ref _X, value); }
        }

        decimal _Y;
        [XmlAttribute("Y_POS")]
        public decimal Y
        {
            get { return _Y; }
            set { this.SetProperty(ref _Y, value); }
        }
    }

}
