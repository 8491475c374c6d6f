/*
 * One proprietary fault, written as the SPN and Description attributes of a Fault element inside
 * Project's ProprietaryFaults array. Spn is kept as text here, unlike Parm's numeric Spn, and
 * Project listens to each fault's property changes.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;
    using System.Xml.Serialization;
    using DmcLib.Events;

    [Serializable]
    public class ProprietaryFault : NotifyPropertyChanged
    {
        private string _Spn;
        [XmlAttribute("SPN")]
        public string Spn
        {
            get { return this._Spn; }
            set
            {
                this.SetProperty(ref this._Spn, value, "Spn");
            }
        }

        private string _Description;
        [XmlAttribute("Description")]
        public string Description
        {
            get { return this._Description; }
            set
            {
                this.SetProperty(ref this._Description, value, "Description");
            }
        }
    }
}
