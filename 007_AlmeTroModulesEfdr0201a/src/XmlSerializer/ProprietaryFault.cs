/*
 * Pairs a fault code with its text, written as Code and Description attributes; the project lists
 * these under ProprietaryFaults, with each item named SPN.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using DmcLib.Events;
using AlmeTro.Modules.Efdr0201a.Enums;

namespace AlmeTro.Modules.Efdr0201a.XmlSerializer
{
    /// <summary>
    /// Lets serializer know this class is serializable.
    /// </summary>
    [Serializable]
    public class ProprietaryFault : NotifyPropertyChanged
    {
        /// <summary>
        /// Each fault notifies the project of edits once AddChangeListeners has hooked it.
        /// </summary>
        private uint _Code;
        private string _Description;

        [XmlAttribute]
        public uint Code
        {
            get { return _Code; }
            set
            {
                SetProperty(ref _Code, value);
            }
        }

        [XmlAttribute]
        public string Description
        {
            get { return _Description; }
            set
            {
                SetProperty(ref _Description, value);
            }
        }
    }
}
