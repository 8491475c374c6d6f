/*
 * Two integer values, written as the SA and id attributes of the J1939 element. CreateNewProject
 * starts them at id 0 and SA 0x22.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;
    using DmcLib.Events;
    using System.Xml.Serialization;

    [Serializable]
    public class J1939Info : NotifyPropertyChanged
    {
        private int _SA;
        [XmlAttribute("SA")]
        public int SA
        {
            get { return this._SA; }
            set
            {
                this.SetProperty(ref this._SA, value, "SA");
            }
        }

        /// <summary>
        /// The property keeps its lower-case name, which is also the XML attribute name.
        /// </summary>
        private int _id;
        [XmlAttribute("id")]
        public int id
        {
            get { return this._id; }
            set
            {
                this.SetProperty(ref this._id, value, "id");
            }
        }

    }
}
