/*
 * Wraps a single J1939Info, written as a child element named J1939, which Project stores under its
 * J1939Data element; CreateNewProject fills it with defaults.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;
    using DmcLib.Events;
    using System.Xml.Serialization;

    [Serializable]
    public class J1939Data : NotifyPropertyChanged
    {
        private J1939Info _J1939Info;
        [XmlElement("J1939")]
        public J1939Info J1939Info
        {
            get { return this._J1939Info; }
            set
            {
                this.SetProperty(ref this._J1939Info, value, "J1939Info");
            }
        }
    }
}
