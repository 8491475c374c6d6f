/*
 * Describes one parameter entry as a set of XML attributes; Project keeps these in its Monitor and
 * Control arrays. ReadModToProject builds them from a module file, and DeserializeFromFile and
 * OpenIcfFile read them back from project files. Project's Monitor_OC and Control_OC views keep
 * only entries whose Include text is exactly "True". Most values stay as the strings read from the
 * source; Pgn, Spn, DataType, BitIndex and IsFlashed are typed. Project subscribes to
 * PropertyChanged on each Parm in its Control and Monitor arrays to mark itself changed.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;
    using System.Xml.Serialization;
    using DmcLib.Events;
    using AlmeTro.Modules.Ecuxxxx.Enums;

    [Serializable]
    public class Parm : NotifyPropertyChanged
    {
        /// <summary>
        /// Copied from the id attribute of the enclosing CANopenObjectList node; only entries on
        /// bus "0" can start out included.
        /// </summary>
        private string _BusId;
        [XmlAttribute("BusId")]
        public string BusId
        {
            get { return this._BusId; }
            set
            {
                this.SetProperty(ref this._BusId, value, "BusId");
            }
        }

        /// <summary>
        /// A text flag rather than a bool. ReadModToProject writes "True" or "False", and Project's
        /// views compare against "True" case-sensitively, so an entry holding "true" is left out.
        /// </summary>
        private string _Include;
        [XmlAttribute("Include")]
        public string Include
        {
            get { return this._Include; }
            set
            {
                this.SetProperty(ref this._Include, value, "Include");
            }
        }

        /// <summary>
        /// Unsigned, so XML text with a minus sign fails to deserialize.
        /// </summary>
        private uint _Pgn;
        [XmlAttribute("PGN")]
        public uint Pgn
        {
            get { return this._Pgn; }
            set
            {
                this.SetProperty(ref this._Pgn, value, "Pgn");
            }
        }

        private uint _Spn;
        [XmlAttribute("SPN")]
        public uint Spn
        {
            get { return this._Spn; }
            set
            {
                this.SetProperty(ref this._Spn, value, "Spn");
            }
        }

        /// <summary>
        /// Index and SubIndex keep the raw text of the module file's index and subIndex attributes
        /// and are never parsed here.
        /// </summary>
        private string _Index;
        [XmlAttribute("Index")]
        public string Index
        {
            get { return this._Index; }
            set
            {
                this.SetProperty(ref this._Index, value, "Index");
            }
        }

        private string _SubIndex;
        [XmlAttribute("SubIndex")]
        public string SubIndex
        {
            get { return this._SubIndex; }
            set
            {
                this.SetProperty(ref this._SubIndex, value, "SubIndex");
            }
        }

        /// <summary>
        /// For bit-generated Monitor entries this holds the child node's comment rather than the
        /// object's description.
        /// </summary>
        private string _Name;
        [XmlAttribute("Name")]
        public string Name
        {
            get { return this._Name; }
            set
            {
                this.SetProperty(ref this._Name, value, "Name");
            }
        }

        private string _ObjectType;
        [XmlAttribute("ObjectType")]
        public string ObjectType
        {
            get { return this._ObjectType; }
            set
            {
                this.SetProperty(ref this._ObjectType, value, "ObjectType");
            }
        }

        /// <summary>
        /// ReadModToProject parses the dataType text as an int and narrows it with Convert.ToByte,
        /// so a value above 255 throws OverflowException instead of wrapping.
        /// </summary>
        private byte _DataType;
        [XmlAttribute("DataType")]
        public byte DataType
        {
            get { return this._DataType; }
            set
            {
                this.SetProperty(ref this._DataType, value, "DataType");
            }
        }

        /// <summary>
        /// Holds the epecBitGeneration text for Monitor entries; Control entries built by
        /// ReadModToProject leave it null.
        /// </summary>
        private string _BitMonitor;
        [XmlAttribute("BitMonitor")]
        public string BitMonitor
        {
            get { return this._BitMonitor; }
            set
            {
                this.SetProperty(ref this._BitMonitor, value, "BitMonitor");
            }
        }

        /// <summary>
        /// Set only for bit-generated Monitor entries, from each child node's index parsed with
        /// Convert.ToInt16; every other entry keeps 0.
        /// </summary>
        private int _BitIndex;
        [XmlAttribute("BitIndex")]
        public int BitIndex
        {
            get { return this._BitIndex; }
            set
            {
                this.SetProperty(ref this._BitIndex, value, "BitIndex");
            }
        }

        /// <summary>
        /// LowLimit, HighLimit and DefaultValue are filled only for Control entries and stay null
        /// on Monitor entries built by ReadModToProject.
        /// </summary>
        private string _LowLimit;
        [XmlAttribute("LowLimit")]
        public string LowLimit
        {
            get { return this._LowLimit; }
            set
            {
                this.SetProperty(ref this._LowLimit, value, "LowLimit");
            }
        }

        private string _HighLimit;
        [XmlAttribute("HighLimit")]
        public string HighLimit
        {
            get { return this._HighLimit; }
            set
            {
                this.SetProperty(ref this._HighLimit, value, "HighLimit");
            }
        }

        private string _DefaultValue;
        [XmlAttribute("DefaultValue")]
        public string DefaultValue
        {
            get { return this._DefaultValue; }
            set
            {
                this.SetProperty(ref this._DefaultValue, value, "DefaultValue");
            }
        }

        /// <summary>
        /// Copied from the object's hidden attribute; ReadModToProject also uses "false" here,
        /// together with bus id "0", to set Include to "True".
        /// </summary>
        private string _Hidden;
        [XmlAttribute("Hidden")]
        public string Hidden
        {
            get { return this._Hidden; }
            set
            {
                this.SetProperty(ref this._Hidden, value, "Hidden");
            }
        }

        /// <summary>
        /// Its XML attribute name contains a space, unlike the property name.
        /// </summary>
        private string _ECUValue;
        [XmlAttribute("ECU Value")]
        public string ECUValue
        {
            get { return this._ECUValue; }
            set
            {
                this.SetProperty(ref this._ECUValue, value, "ECUValue");
            }
        }

        private string _Group;
        [XmlAttribute("Group")]
        public string Group
        {
            get { return this._Group; }
            set
            {
                this.SetProperty(ref this._Group, value, "Group");
            }
        }

        private bool _IsFlashed;
        [XmlAttribute("IsFlashed")]
        public bool IsFlashed
        {
            get { return this._IsFlashed; }
            set
            {
                this.SetProperty(ref this._IsFlashed, value, "IsFlashed");
            }
        }
    }
}
