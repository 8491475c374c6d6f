/*
 * Wraps a J1939Info element so that it is serialized as a child of J1939Data, and raises
 * PropertyChanged when the info object is replaced.
 */
using System;
using System.Xml.Serialization;
using DmcLib.Events;

namespace AlmeTro.Modules.Evdr0201.XmlSerializer
{
    [Serializable]
    public class J1939Data : NotifyPropertyChanged
    {
        private J1939Info _J1939Info;

        public J1939Info J1939Info
        {
            get { return this._J1939Info; }
            set { this.SetProperty(ref this._J1939Info, value, "J1939Info");}
        }
    }
}
