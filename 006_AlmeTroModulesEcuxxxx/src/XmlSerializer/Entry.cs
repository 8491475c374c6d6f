/*
 * One security entry, written as User, Password and Level XML attributes. Project's Security array
 * holds these, and OpenIcfFile matches a typed user and password against them. Each setter passes
 * its value to SetProperty under the property's name.
 */
namespace AlmeTro.Modules.Ecuxxxx.XmlSerializer
{
    using System;
    using DmcLib.Events;
    using System.Xml.Serialization;

    [Serializable]
    public class Entry : NotifyPropertyChanged
    {
        private string _User;
        [XmlAttribute("User")]
        public string User
        {
            get { return this._User; }
            set
            {
                this.SetProperty(ref this._User, value, "User");
            }
        }

        private string _Password;
        [XmlAttribute("Password")]
        public string Password
        {
            get { return this._Password; }
            set
            {
                this.SetProperty(ref this._Password, value, "Password");
            }
        }

        /// <summary>
        /// Kept as text; OpenIcfFile does not compare it when checking credentials.
        /// </summary>
        private string _Level;
        [XmlAttribute("Level")]
        public string Level
        {
            get { return this._Level; }
            set
            {
                this.SetProperty(ref this._Level, value, "Level");
            }
        }
    }
}
